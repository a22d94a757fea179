// Stand-in for the Lua API's island commands: sync, the chunk differences, island_actions applied
// to the character's state, the instant craft result, logout, the app rating and the PvP instance
// list, entry and check. The client changes its own state first and only reports; the actions are
// recorded as reported, without rules of their own.
using System;
using System.Collections.Generic;
using System.Linq;
using Interlace.Amf;
using TelnoFen.VoxelEngine;

namespace GameServer
{
	public static partial class LuaApi
	{
		/// <summary>
		/// The client's default skin (ClientPlayerActor).
		/// </summary>
		const int DEFAULT_SKIN = 5;
		const string PVP_HOST = "127.0.0.1";
		internal const int PVP_PORT = 10002;

		static Dictionary<string, object> Sync(Call call)
		{
			var character = RequirePers(call);
			var account = state_.accounts.First(a => a.userId == character.userId);
			character.forkId = null;

			var slots = new List<object>();
			var storage = new List<object>();
			foreach (var pair in character.slots)
			{
				var slot = new Dictionary<string, object> { { "slot_id", pair.Key }, { "artikul_id", pair.Value.artikulId }, { "cnt", pair.Value.count } };
				(pair.Key.StartsWith("s") ? storage : slots).Add(slot);
			}
			var loot = character.loot.Select(pair => (object)new Dictionary<string, object>
			{
				{ "loot_id", pair.Key }, { "artikul_id", pair.Value.artikulId }, { "cnt", pair.Value.count },
				{ "x", pair.Value.x }, { "y", pair.Value.y }, { "z", pair.Value.z },
			}).ToList();
			var buildings = character.buildings.Select(pair => (object)new Dictionary<string, object>
			{
				{ "ref_id", pair.Key }, { "building_id", pair.Value.buildingId }, { "x", pair.Value.x }, { "y", pair.Value.y }, { "z", pair.Value.z },
			}).ToList();
			var main = new Dictionary<string, object> { { "flags", account.admin ? 1 : 0 } };
			var rating = new Dictionary<string, object>
			{
				{ "reward_time", character.rating.rewardTime }, { "refusal_time", character.rating.refusalTime },
				{ "refusal_cnt", character.rating.refusalCount }, { "rating", character.rating.rating },
			};
			var player = new Dictionary<string, object>
			{
				{ "slots", slots }, { "storage", storage }, { "loot", loot }, { "buildings", buildings },
				{ "main", new List<object> { main } }, { "app_rating", new List<object> { rating } },
			};
			var common = new Dictionary<string, object> { { "server_time", Now() } };
			return new Dictionary<string, object> { { "player", player }, { "common", common } };
		}

		static Dictionary<string, object> IslandChunksAll(Call call)
		{
			return Chunks(RequirePers(call));
		}

		static Dictionary<string, object> OtherPlayerIslandChunks(Call call)
		{
			RequireUser(call);
			string persId = call.Str("other_pers_id");
			var other = state_.characters.FirstOrDefault(c => c.persId == persId);
			if (other == null)
				throw new Refusal(ERR_BAD_REQUEST, "No character " + persId);
			return Chunks(other);
		}

		static Dictionary<string, object> Chunks(Character character)
		{
			var chunks = new List<object>();
			foreach (var pair in character.chunks)
			{
				VoxelKey key = VoxelMath.IndexToKeyHex(pair.Key);
				chunks.Add(new Dictionary<string, object>
				{
					{ "x", key.x }, { "y", key.y }, { "z", key.z },
					{ "chunk", pair.Value.values.Count > 0 ? pair.Value.values : null },
					{ "rotation", pair.Value.rotations.Count > 0 ? pair.Value.rotations : null },
				});
			}
			return new Dictionary<string, object> { { "chunks", chunks } };
		}

		static Dictionary<string, object> IslandActions(Call call)
		{
			var character = RequirePers(call);
			var actions = call.args.Properties.TryGetValue("actions", out var a) ? a as AmfArray : null;
			foreach (AmfObject action in actions == null ? new List<object>() : actions.DenseElements)
			{
				Apply(character, action);
			}
			return new Dictionary<string, object>();
		}

		static void Apply(Character character, AmfObject action)
		{
			int artikulId = Call.Int(action, "artikul_id");
			int count = Call.Int(action, "cnt");
			int lootId = Call.Int(action, "loot_id");
			string slotId = Call.Str(action, "slot_id");
			switch (Call.Str(action, "action"))
			{
				case "voxel_create":
				{
					int x = Call.Int(action, "x"), y = Call.Int(action, "y"), z = Call.Int(action, "z");
					SetVoxel(character, x, y, z, ArtikulField(artikulId, "voxel_id"), Call.Int(action, "rotation"));
					Take(character, slotId, 1);
					// What the client registers as a building (VoxelInteraction): type 2 with a building id.
					int buildingId = ArtikulField(artikulId, "building_id");
					if (buildingId != 0 && ArtikulField(artikulId, "type_id") == 2)
						character.buildings[new VoxelKey(x, y, z).ToPositionId()] = new Building { buildingId = buildingId, x = x, y = y, z = z };
					break;
				}
				case "voxel_destroy":
				{
					int x = Call.Int(action, "x"), y = Call.Int(action, "y"), z = Call.Int(action, "z");
					SetVoxel(character, x, y, z, 0, 0);
					character.buildings.Remove(new VoxelKey(x, y, z).ToPositionId());
					if (artikulId != 0)
						DropLoot(character, action, lootId, artikulId, 1);
					break;
				}
				case "loot_move":
					if (character.loot.TryGetValue(lootId, out var moved))
					{
						moved.x = Call.Double(action, "loot_x");
						moved.y = Call.Double(action, "loot_y");
						moved.z = Call.Double(action, "loot_z");
					}
					break;
				case "loot_drop":
					Take(character, slotId, count);
					DropLoot(character, action, lootId, artikulId, count);
					break;
				case "loot_take":
					character.loot.Remove(lootId);
					Put(character, slotId, artikulId, count);
					break;
				case "slot_move":
				{
					string to = Call.Str(action, "to_slot_id");
					Take(character, Call.Str(action, "from_slot_id"), count);
					Put(character, to, artikulId, count);
					break;
				}
				case "slot_swap":
				{
					string from = Call.Str(action, "from_slot_id"), to = Call.Str(action, "to_slot_id");
					character.slots.TryGetValue(from, out var fromItem);
					character.slots.TryGetValue(to, out var toItem);
					character.slots.Remove(from);
					character.slots.Remove(to);
					if (fromItem != null)
						character.slots[to] = fromItem;
					if (toItem != null)
						character.slots[from] = toItem;
					break;
				}
				case "craft_item_add":
					// Items put into the craft grid leave their slot; the grid itself is not kept.
					Take(character, slotId, count);
					break;
				case "craft_item_delete":
					if (slotId != null)
						Put(character, slotId, artikulId, count);
					else
						DropLoot(character, action, lootId, artikulId, count);
					break;
				default:
					Console.WriteLine("lua: unknown island action " + Call.Str(action, "action"));
					break;
			}
		}

		static Dictionary<string, object> CraftGetInstantResult(Call call)
		{
			var character = RequirePers(call);
			// The ingredients left their slots with craft_item_add; the product goes to the slot
			// it was taken into.
			string slotId = call.Str("slot_id");
			if (slotId != null)
				Put(character, slotId, call.Int("artikul_id"), call.Int("cnt"));
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> Logout(Call call)
		{
			RequirePers(call);
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> AppRatingInternal(Call call)
		{
			var character = RequirePers(call);
			character.rating.rating = call.Int("rating");
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> AppRatingExternal(Call call)
		{
			var character = RequirePers(call);
			character.rating.rating = call.Int("rating");
			character.rating.rewardTime = Now();
			return new Dictionary<string, object>();
		}

		static Dictionary<string, object> AppRatingRefusal(Call call)
		{
			var character = RequirePers(call);
			character.rating.refusalCount++;
			character.rating.refusalTime = Now();
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// One instance per common island of the content (or of the asked island), all served by
		/// the shared-island server, with its players and lifetime there.
		/// </summary>
		static Dictionary<string, object> PvpInstances(Call call)
		{
			RequirePers(call);
			bool filtered = call.args.Properties.ContainsKey("island_id");
			int islandId = call.Int("island_id");
			var list = new List<object>();
			foreach (var pair in ContentTable("common_islands"))
			{
				if (filtered && pair.Key != islandId)
					continue;
				int ttl = ContentInt(pair.Value, "ttl");
				string forkId = ForkId(pair.Key);
				list.Add(new Dictionary<string, object>
				{
					{ "client_ip", PVP_HOST }, { "client_port", PVP_PORT }, { "fork_id", forkId }, { "island_id", pair.Key },
					{ "players", SharedIslandServer.PlayerCount(forkId) },
					{ "start_time", SharedIslandServer.StartTime(ttl) },
				});
			}
			return new Dictionary<string, object> { { "list", list } };
		}

		static Dictionary<string, object> PvpEntry(Call call)
		{
			var character = RequirePers(call);
			string forkId = call.Str("fork_id");
			if (!ContentTable("common_islands").Keys.Any(id => ForkId(id) == forkId))
				throw new Refusal(ERR_BAD_REQUEST, "Unknown instance " + forkId);
			character.forkId = forkId;
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Every instance always has room, so the check never carries pvp_info.
		/// </summary>
		static Dictionary<string, object> PvpCheck(Call call)
		{
			RequirePers(call);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// For the shared-island server: the character of the session's account that has entered
		/// an instance, as {pers_id, name, skin_id, fork_id, slots: [{slot_id, artikul_id, cnt}]};
		/// null for an unknown session or when no character of the account has entered one.
		/// </summary>
		public static AmfObject PvpPlayer(int userId, string sid)
		{
			lock (lock_)
			{
				if (state_ == null)
					state_ = State.Load(DataDir);
				int sessionUser;
				if (sid == null || !state_.sessions.TryGetValue(sid, out sessionUser) || sessionUser != userId)
					return null;
				var character = state_.characters.FirstOrDefault(c => c.userId == userId && c.forkId != null);
				if (character == null)
					return null;

				var slots = new AmfArray();
				foreach (var pair in character.slots)
				{
					var slot = new AmfObject();
					slot.Properties["slot_id"] = pair.Key;
					slot.Properties["artikul_id"] = pair.Value.artikulId;
					slot.Properties["cnt"] = pair.Value.count;
					slots.DenseElements.Add(slot);
				}
				var player = new AmfObject();
				player.Properties["pers_id"] = character.persId;
				player.Properties["name"] = character.name;
				player.Properties["skin_id"] = character.skinId;
				player.Properties["fork_id"] = character.forkId;
				player.Properties["slots"] = slots;
				return player;
			}
		}

		static string ForkId(int islandId)
		{
			return "fork" + islandId;
		}

		static void SetVoxel(Character character, int x, int y, int z, int voxelId, int rotation)
		{
			int chunkIndex, index;
			VoxelMath.GlobalKeyToIndex3D(new VoxelKey(x, y, z), out chunkIndex, out index);
			if (chunkIndex < 0 || index < 0)
				return;
			ChunkDif dif;
			if (!character.chunks.TryGetValue(chunkIndex, out dif))
				character.chunks[chunkIndex] = dif = new ChunkDif();
			dif.values[index] = voxelId;
			if (rotation != 0)
				dif.rotations[index] = rotation;
			else
				dif.rotations.Remove(index);
		}

		static void DropLoot(Character character, AmfObject action, int lootId, int artikulId, int count)
		{
			character.loot[lootId] = new Loot
			{
				artikulId = artikulId,
				count = count,
				x = Call.Double(action, "loot_x"),
				y = Call.Double(action, "loot_y"),
				z = Call.Double(action, "loot_z"),
			};
		}

		static void Take(Character character, string slotId, int count)
		{
			Item item;
			if (slotId == null || !character.slots.TryGetValue(slotId, out item))
				return;
			item.count -= count;
			if (item.count <= 0)
				character.slots.Remove(slotId);
		}

		static void Put(Character character, string slotId, int artikulId, int count)
		{
			if (slotId == null || count <= 0)
				return;
			Item item;
			if (character.slots.TryGetValue(slotId, out item) && item.artikulId == artikulId)
				item.count += count;
			else
				character.slots[slotId] = new Item { artikulId = artikulId, count = count };
		}

		/// <summary>
		/// A quarter stack, in the panel, of each raw material of the recipes (an ingredient no
		/// recipe makes), so a new player can start crafting from the first recipe.
		/// </summary>
		static void GiveStartingSlots(Character character)
		{
			var products = ContentTable("recipes").Values.Select(row => ContentInt(row, "artikul_id")).ToList();
			var raw = ContentTable("recipe_items").Values.Select(row => ContentInt(row, "artikul_id"))
				.Where(id => !products.Contains(id)).Distinct().OrderBy(id => id);
			int slot = 0;
			foreach (int artikulId in raw)
			{
				int count = Math.Max(1, ArtikulField(artikulId, "stack_size") / 4);
				character.slots["p" + slot++] = new Item { artikulId = artikulId, count = count };
			}
		}

		static int Now()
		{
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
