// Stand-in for the shared-island (PvP) server, which the game runs as a Unity process of its own:
// a UNet server on 127.0.0.1 that answers the messages of the client's UNetClientServerLogic. The
// project's server-side classes (ServerHighLevelNetworkConductor, UnityServerManager, ...) handle
// no game message, so this holds the rules; it reuses the project's messages, PlayerSlotsData,
// PlayerLootData, LootLogic and content. Players come from the Lua API (LuaApi.PvpPlayer: session,
// character, slots, the instance entered); every instance (fork) has its own players and
// voxel changes. Handlers run on the main thread, in Engine.Frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Data;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Network;
using TelnoFen.VoxelEngine;
using UnityEngine;
using UnityEngine.Networking;

namespace GameServer
{
	public static class SharedIslandServer
	{
		/// <summary>
		/// The client takes a scene batch of this many voxels as "more to come".
		/// </summary>
		const int BATCH_SIZE = 100;

		class Player
		{
			public NetworkConnection connection;
			public Room room;
			public int userId;
			public string persId;
			public string name;
			public int skinId;
			public ushort hand;
			public int targetUserId;
			public ActorStatusMessage status = new ActorStatusMessage { rotation = Quaternion.identity };
			public PlayerSlotsData slots;
			public PlayerLootData loot;
		}

		class Room
		{
			public int islandId;
			public readonly List<Player> players = new List<Player>();
			/// <summary>
			/// Every voxel changed on the instance, by chunk and voxel index (the last change wins).
			/// </summary>
			public readonly Dictionary<(int, int), VoxelStateChangeMessage> voxels = new Dictionary<(int, int), VoxelStateChangeMessage>();
			/// <summary>
			/// Changes not yet sent to the players.
			/// </summary>
			public readonly List<VoxelStateChangeMessage> pending = new List<VoxelStateChangeMessage>();
			public int nextSpawn;
		}

		static readonly Dictionary<int, Player> players_ = new Dictionary<int, Player>();
		static readonly Dictionary<string, Room> rooms_ = new Dictionary<string, Room>();
		/// <summary>
		/// Loot lies on the island, so a player's loot is kept across visits.
		/// </summary>
		static readonly Dictionary<int, PlayerLootData> loot_ = new Dictionary<int, PlayerLootData>();
		static readonly int startTime_ = Now();
		static float sinceUpdate_;

		public static void Start(int port)
		{
			if (ContentMap.CommonIslands == null)
				new ContentMap().SetValues(DeployHost.ReadContentMap(Path.Combine(DeployHost.FindDeployDir(), "content_map"), "en").AssociativeElements);

			NetworkServer.RegisterHandler(MsgType.Disconnect, m => Leave(m.conn));
			NetworkServer.RegisterHandler(ClientToServerMessageId.REQUEST_INITIAL_DATA, HandleInitialData);
			NetworkServer.RegisterHandler(ClientToServerMessageId.PLAYER_ACTION_UPDATE, HandleActionUpdate);
			NetworkServer.RegisterHandler(ClientToServerMessageId.VOXEL_CREATE, HandleVoxelCreate);
			NetworkServer.RegisterHandler(ClientToServerMessageId.VOXEL_DESTROY, HandleVoxelDestroy);
			NetworkServer.RegisterHandler(ClientToServerMessageId.SWAP_SLOTS, m => With(m, p => { var s = m.ReadMessage<SlotsMessage>(); p.slots.TrySwapSlots(s.slotA, s.slotB); }));
			NetworkServer.RegisterHandler(ClientToServerMessageId.MOVE_SLOT, m => With(m, p => { var s = m.ReadMessage<SlotsMessage>(); p.slots.TryMoveSlots(s.slotA, s.slotB, s.count); }));
			NetworkServer.RegisterHandler(ClientToServerMessageId.CREATE_LOOT, m => With(m, p => { var l = m.ReadMessage<LootMessage>(); p.loot.AddLoot(l.lootId, l.artikul, l.count, l.position); }));
			NetworkServer.RegisterHandler(ClientToServerMessageId.MOVE_LOOT, m => With(m, p => { var l = m.ReadMessage<LootMessage>(); p.loot.MoveLoot(l.lootId, l.artikul, l.position); }));
			NetworkServer.RegisterHandler(ClientToServerMessageId.TAKE_LOOT, m => With(m, p =>
			{
				var l = m.ReadMessage<LootMessage>();
				if (p.loot.RemoveLoot(l.lootId, l.artikul, l.count))
					p.slots.TryAddToSlot(l.slotName, l.artikul, l.count);
			}));
			NetworkServer.RegisterHandler(ClientToServerMessageId.DROP_LOOT, m => With(m, p =>
			{
				var l = m.ReadMessage<LootMessage>();
				if (p.slots.TryRemoveFromSlot(l.slotName, l.artikul, l.count))
					p.loot.AddLoot(l.lootId, l.artikul, l.count, l.position);
			}));
			NetworkServer.RegisterHandler(ClientToServerMessageId.PLAYER_LOOK_UPDATE, HandleLookUpdate);
			NetworkServer.RegisterHandler(ClientToServerMessageId.UPDATE_PLAYER_TARGET, m => With(m, p => p.targetUserId = m.ReadMessage<PlayerTargetMessage>().userId));
			NetworkServer.RegisterHandler(ClientToServerMessageId.PLAYER_ATTACK, HandleAttack);
			NetworkServer.RegisterHandler(ClientToServerMessageId.PLAYER_QUIT, m =>
			{
				m.conn.Send(ServerToClientMessageId.DISCONNECTED, new NullMessage());
				Leave(m.conn);
			});

			// Without its port the server answers no one, but the HTTP part of the program goes on.
			if (!NetworkServer.Listen(port))
				return;
			Engine.RemoveFrameCallback(Update);
			Engine.AddFrameCallback(Update);
			Console.WriteLine("Shared-island server on 127.0.0.1:{0}", port);
		}

		/// <summary>
		/// Runs the action for the connection's player; messages of a connection that has not
		/// joined (or has quit) are dropped.
		/// </summary>
		static void With(NetworkMessage message, Action<Player> action)
		{
			Player player;
			if (players_.TryGetValue(message.conn.connectionId, out player))
				action(player);
		}

		/// <summary>
		/// Joins the sender to the instance its character entered last (pvp_entry): the initial
		/// data, then the instance's voxel changes in batches, the last one final; then everyone
		/// there gets the new player list.
		/// </summary>
		static void HandleInitialData(NetworkMessage message)
		{
			var request = message.ReadMessage<InitialMessage>();
			Leave(message.conn);
			var player = LoadPlayer(request.player.userId, request.player.sid);
			if (player == null)
			{
				message.conn.Send(ServerToClientMessageId.ERROR, new ErrorMessage { errorText = "Session expired" });
				return;
			}
			player.connection = message.conn;
			player.status.userId = player.userId;
			player.hand = request.playerLooksMessage != null ? request.playerLooksMessage.hand : (ushort)0;

			Room room = player.room;
			Vector3 spawnRotation;
			player.status.position = SpawnPoint(room, out spawnRotation);
			player.status.rotation = Quaternion.Euler(spawnRotation);
			if (!loot_.TryGetValue(player.userId, out player.loot))
				loot_[player.userId] = player.loot = new PlayerLootData();

			CommonIslandsEntries island;
			int ttl = ContentMap.CommonIslands.TryGetValue(room.islandId, out island) ? island.ttl : 0;
			message.conn.Send(ServerToClientMessageId.SEND_INITIAL_DATA, new InitialMessage
			{
				spawnPosition = player.status.position,
				spawnRotation = spawnRotation,
				player = Info(player),
				playerLooksMessage = new PlayerLooksMessage { userId = player.userId, hand = player.hand },
				slots = SlotLogic.SlotsToArray(player.slots.slots),
				loot = LootLogic.LootToArray(player.loot.lootItems),
				startTime = StartTime(ttl),
			});

			var voxels = room.voxels.Values.ToArray();
			for (int start = 0; ; start += BATCH_SIZE)
			{
				int count = Math.Min(BATCH_SIZE, voxels.Length - start);
				message.conn.Send(ServerToClientMessageId.SCENE_STATUS_CHANGED, new LocationStatusMessage
				{
					actorsStatus = room.players.Select(p => p.status).ToArray(),
					changedVoxels = voxels.Skip(start).Take(count).ToArray(),
					final = start + count >= voxels.Length,
				});
				if (start + count >= voxels.Length)
					break;
			}

			players_[message.conn.connectionId] = player;
			room.players.Add(player);
			SendPlayerList(room);
		}

		static void HandleActionUpdate(NetworkMessage message)
		{
			With(message, player =>
			{
				var status = message.ReadMessage<ActorStatusMessage>();
				status.userId = player.userId;
				player.status = status;
			});
		}

		/// <summary>
		/// The client sends the placed artikul; the others set the artikul's voxel.
		/// </summary>
		static void HandleVoxelCreate(NetworkMessage message)
		{
			With(message, player =>
			{
				var change = message.ReadMessage<VoxelStateChangeMessage>();
				ushort artikul = change.value;
				string slotName = change.slotName;
				ArtikulsEntries entry;
				if (ContentMap.Artikuls.TryGetValue(artikul, out entry) && entry.voxel_id != 0)
					change.value = (ushort)entry.voxel_id;
				AddChange(player.room, change);
				player.slots.TryRemoveFromSlot(slotName, artikul, 1);
			});
		}

		/// <summary>
		/// A broken voxel that a player placed here drops its loot to the breaker; the server
		/// holds no island map, so a voxel of the map itself drops nothing.
		/// </summary>
		static void HandleVoxelDestroy(NetworkMessage message)
		{
			With(message, player =>
			{
				var change = message.ReadMessage<VoxelStateChangeMessage>();
				VoxelStateChangeMessage before;
				if (player.room.voxels.TryGetValue((change.chunkIndex3D, change.voxelIndex3D), out before) && before.value != 0)
				{
					ushort drop = LootLogic.GetLootArtikul(before.value);
					VoxelKey key = VoxelMath.Index3DToGlobalKey(change.chunkIndex3D, change.voxelIndex3D);
					if (drop != 0)
						player.connection.Send(ServerToClientMessageId.SPAWN_LOOT, new LootMessage { artikul = drop, position = new Vector3(key.x, key.y, key.z), count = 1 });
				}
				AddChange(player.room, new VoxelStateChangeMessage { chunkIndex3D = change.chunkIndex3D, voxelIndex3D = change.voxelIndex3D });
			});
		}

		static void HandleLookUpdate(NetworkMessage message)
		{
			With(message, player =>
			{
				player.hand = message.ReadMessage<PlayerLooksMessage>().hand;
				var look = new PlayerLooksMessage { userId = player.userId, hand = player.hand };
				foreach (var other in player.room.players.Where(p => p != player))
					other.connection.Send(ServerToClientMessageId.ACTOR_LOOK_CHANGED, look);
			});
		}

		/// <summary>
		/// An attack on a player of the same instance succeeds with the damage of the
		/// attacker's hand instrument (none bare-handed).
		/// </summary>
		static void HandleAttack(NetworkMessage message)
		{
			With(message, player =>
			{
				int target = message.ReadMessage<PlayerTargetMessage>().userId;
				if (!player.room.players.Any(p => p.userId == target))
					return;
				ArtikulsEntries artikul;
				InstrumentsEntries instrument;
				int damage = ContentMap.Artikuls.TryGetValue(player.hand, out artikul) && ContentMap.Instruments.TryGetValue(artikul.instrument_id, out instrument) ? instrument.damage : 0;
				player.connection.Send(ServerToClientMessageId.ATTACK_SUCCEED, new AttackSucceedMessage { userId = target, damage = damage });
			});
		}

		static void AddChange(Room room, VoxelStateChangeMessage change)
		{
			change.slotName = null;
			room.voxels[(change.chunkIndex3D, change.voxelIndex3D)] = change;
			room.pending.Add(change);
		}

		static void Leave(NetworkConnection connection)
		{
			Player player;
			if (!players_.TryGetValue(connection.connectionId, out player))
				return;
			players_.Remove(connection.connectionId);
			player.room.players.Remove(player);
			SendPlayerList(player.room);
		}

		static void SendPlayerList(Room room)
		{
			var list = new ActorsCountMessage
			{
				initial = room.players.Select(p => new InitialMessage
				{
					spawnPosition = p.status.position,
					player = Info(p),
					playerLooksMessage = new PlayerLooksMessage { userId = p.userId, hand = p.hand },
				}).ToArray(),
			};
			foreach (var player in room.players)
				player.connection.Send(ServerToClientMessageId.ACTORS_COUNT_CHANGED, list);
		}

		/// <summary>
		/// Every updateRate each instance's players get everyone's pose and the voxel changes
		/// since the last update (this also keeps their connection alive).
		/// </summary>
		static void Update(float deltaTime)
		{
			sinceUpdate_ += deltaTime;
			if (sinceUpdate_ < DataStorage.updateRate)
				return;
			sinceUpdate_ = 0;
			foreach (var room in rooms_.Values)
			{
				var status = new LocationStatusMessage
				{
					actorsStatus = room.players.Select(p => p.status).ToArray(),
					changedVoxels = room.pending.ToArray(),
					final = true,
				};
				room.pending.Clear();
				foreach (var player in room.players)
					player.connection.Send(ServerToClientMessageId.SCENE_STATUS_CHANGED, status);
			}
		}

		static PlayerInfo Info(Player player)
		{
			return new PlayerInfo { color = Color.red, userId = player.userId, persId = player.persId, name = player.name, skinId = player.skinId };
		}

		/// <summary>
		/// The island's spawn points in turn (their rotation in Euler angles), or the client
		/// settings' spawn point.
		/// </summary>
		static Vector3 SpawnPoint(Room room, out Vector3 rotation)
		{
			var points = ContentMap.CommonIslandSpawnPoints.Values.Where(p => p.island_id == room.islandId).OrderBy(p => p.id).ToList();
			if (points.Count == 0)
			{
				rotation = Vector3Utils.Parse(ContentMap.ClientSettings.spawnRotation);
				return Vector3Utils.Parse(ContentMap.ClientSettings.spawnPosition);
			}
			var point = points[room.nextSpawn++ % points.Count];
			rotation = Vector3Utils.Parse(point.rotation);
			return Vector3Utils.Parse(point.pos);
		}

		/// <summary>
		/// The session's character that entered an instance (LuaApi.PvpPlayer), with its slots;
		/// null for an unknown session.
		/// </summary>
		static Player LoadPlayer(int userId, string sid)
		{
			var character = LuaApi.PvpPlayer(userId, sid);
			if (character == null)
				return null;
			return new Player
			{
				userId = userId,
				persId = (string)character.Properties["pers_id"],
				name = (string)character.Properties["name"],
				skinId = (int)character.Properties["skin_id"],
				slots = new PlayerSlotsData(character),
				room = RoomOf((string)character.Properties["fork_id"]),
			};
		}

		/// <summary>
		/// The Lua API stand-in names the instance of common island N "forkN".
		/// </summary>
		static Room RoomOf(string forkId)
		{
			lock (rooms_)
			{
				Room room;
				if (!rooms_.TryGetValue(forkId, out room))
				{
					room = new Room { islandId = ContentMap.CommonIslands.Keys.FirstOrDefault(id => "fork" + id == forkId) };
					rooms_[forkId] = room;
				}
				return room;
			}
		}

		/// <summary>
		/// The players on an instance now, for the Lua API's instance list (asked from its threads).
		/// </summary>
		public static int PlayerCount(string forkId)
		{
			lock (rooms_)
			{
				Room room;
				return rooms_.TryGetValue(forkId, out room) ? room.players.Count : 0;
			}
		}

		/// <summary>
		/// The start of an instance's current lifetime: an island with a lifetime of ttl seconds
		/// restarts every ttl seconds from the server's start.
		/// </summary>
		public static int StartTime(int ttl)
		{
			int now = Now();
			return ttl > 0 ? now - (now - startTime_) % ttl : startTime_;
		}

		static int Now()
		{
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
