// Stand-in for the Lua API's storage: accounts, sessions and characters (slots, loot, buildings,
// chunk voxel differences, rating), kept as one JSON file, and the few content rows the API reads
// (deploy/content_map/artikuls.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
	public static partial class LuaApi
	{
		const string STATE_FILE = "lua-state.json";

		static readonly JsonSerializerOptions json_ = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		class State
		{
			public int nextUserId = 1;
			public int nextPersId = 1;
			public bool maintenance;
			public List<Account> accounts = new List<Account>();
			/// <summary>
			/// Session id to user id.
			/// </summary>
			public Dictionary<string, int> sessions = new Dictionary<string, int>();
			public List<Character> characters = new List<Character>();

			public static State Load(string dir)
			{
				string path = Path.Combine(dir, STATE_FILE);
				return File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), json_) : new State();
			}

			public void Save(string dir)
			{
				Directory.CreateDirectory(dir);
				string path = Path.Combine(dir, STATE_FILE);
				File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(this, json_));
				File.Move(path + ".tmp", path, true);
			}
		}

		class Account
		{
			public int userId;
			public string email;
			public string password;
			public bool guest;
			public bool blocked;
			public bool admin;
		}

		class Character
		{
			public string persId;
			public int userId;
			/// <summary>
			/// The realm the character was made on; null (older state files) is the first.
			/// </summary>
			public string realmId;
			public string name;
			public int skinId;
			/// <summary>
			/// Panel (p), backpack (b) and storage (s) slots by slot id; empty slots are left out.
			/// </summary>
			public Dictionary<string, Item> slots = new Dictionary<string, Item>();
			public Dictionary<int, Loot> loot = new Dictionary<int, Loot>();
			/// <summary>
			/// Buildings by their ref (the voxel's position id).
			/// </summary>
			public Dictionary<string, Building> buildings = new Dictionary<string, Building>();
			/// <summary>
			/// Voxel differences by chunk index.
			/// </summary>
			public Dictionary<int, ChunkDif> chunks = new Dictionary<int, ChunkDif>();
			public Rating rating = new Rating();
			/// <summary>
			/// The shared island instance last entered; cleared when the character syncs an island
			/// of its own.
			/// </summary>
			public string forkId;
		}

		class Item
		{
			public int artikulId;
			public int count;
		}

		class Loot
		{
			public int artikulId;
			public int count;
			public double x;
			public double y;
			public double z;
		}

		class Building
		{
			public int buildingId;
			public int x;
			public int y;
			public int z;
		}

		class ChunkDif
		{
			/// <summary>
			/// Voxel id and rotation by voxel index within the chunk; a rotation of 0 is left out.
			/// </summary>
			public Dictionary<int, int> values = new Dictionary<int, int>();
			public Dictionary<int, int> rotations = new Dictionary<int, int>();
		}

		class Rating
		{
			public int rewardTime;
			public int refusalTime;
			public int refusalCount;
			public int rating;
		}

		/// <summary>
		/// Rows of a content table by id (deploy/content_map/NAME.json, an array of row objects).
		/// </summary>
		static Dictionary<int, JsonElement> ContentTable(string name)
		{
			Dictionary<int, JsonElement> table;
			lock (content_)
			{
				if (!content_.TryGetValue(name, out table))
				{
					table = new Dictionary<int, JsonElement>();
					string dir = DeployHost.FindDeployDir();
					string path = dir == null ? null : Path.Combine(dir, "content_map", name + ".json");
					if (path != null && File.Exists(path))
					{
						foreach (var row in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateArray())
							table[ContentInt(row, "id")] = row.Clone();
					}
					content_[name] = table;
				}
			}
			return table;
		}

		static readonly Dictionary<string, Dictionary<int, JsonElement>> content_ = new Dictionary<string, Dictionary<int, JsonElement>>();

		static int ContentInt(JsonElement row, string key)
		{
			JsonElement value;
			if (!row.TryGetProperty(key, out value))
				return 0;
			if (value.ValueKind == JsonValueKind.Number)
				return value.GetInt32();
			int parsed;
			return value.ValueKind == JsonValueKind.String && int.TryParse(value.GetString(), out parsed) ? parsed : 0;
		}

		static int ArtikulField(int artikulId, string key)
		{
			JsonElement row;
			return ContentTable("artikuls").TryGetValue(artikulId, out row) ? ContentInt(row, key) : 0;
		}
	}
}
