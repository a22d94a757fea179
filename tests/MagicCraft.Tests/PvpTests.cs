// Shared islands (issue 8): the UNet messages through GeneratedNetworkCode, the remote players'
// join/leave sweep of ClientBaseGameState fed by a UNet server, the PvP list that
// PVPInstancesManager reads from pvp_instances, and the limbo's pvp_check retries; a disposed PvP
// manager and UNet server no longer react to the connection (issue 19). The Lua backend
// here is a small HTTP double, because the game server stand-in always has room (no pvp_info).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GameServer;
using Interlace.Amf;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.SingletonManagerCore;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Data;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using TelnoFen.MagicCraft.Network;
using TelnoFen.MagicCraft.Network.Server;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	/// <summary>
	/// These tests share static state (SingletonManager, DataStorage, NetworkServer) with the other
	/// engine tests, and xUnit runs a collection one test at a time.
	/// </summary>
	[Collection("Engine")]
	public class PvpTests : IDisposable
	{
		const int TimeoutSeconds = 20;

		/// <summary>
		/// Started only by StartLua. Dispose stops it, which ends the StartLua thread.
		/// </summary>
		HttpListener lua_;
		/// <summary>
		/// The deploy server only the limbo test starts.
		/// </summary>
		HttpListener deploy_;
		/// <summary>
		/// Each command name in the order it arrived. It is read and written under lock(commands_),
		/// and replies_ is read under the same lock.
		/// </summary>
		readonly List<string> commands_ = new List<string>();
		/// <summary>
		/// The extra reply fields for each command. Tests fill them before the state that sends the
		/// command starts.
		/// </summary>
		readonly Dictionary<string, Dictionary<string, object>> replies_ = new Dictionary<string, Dictionary<string, object>>();

		readonly string rpc_ = DataStorage.rpc;
		readonly string deployUrl_ = ServerConfig.DEPLOY_BASE_URL;

		public PvpTests()
		{
			ResetGame();
			// The content map is used as ReadContentMap returns it, with no AMF round trip.
			new ContentMap().SetValues(DeployHost.ReadContentMap(Path.Combine(DeployHost.FindDeployDir(), "content_map"), "en").AssociativeElements);
		}

		public void Dispose()
		{
			ResetGame();
			if (lua_ != null)
				lua_.Stop();
			if (deploy_ != null)
				deploy_.Stop();
			DataStorage.rpc = rpc_;
			ServerConfig.DEPLOY_BASE_URL = deployUrl_;
		}

		/// <summary>
		/// The Lua backend double at DataStorage.rpc: it records each command and answers status 0
		/// with the reply set for the command.
		/// </summary>
		void StartLua()
		{
			lua_ = new HttpListener();
			string url = string.Format("http://127.0.0.1:{0}/lua/", FreePort());
			lua_.Prefixes.Add(url);
			lua_.Start();
			DataStorage.rpc = url;
			// The thread keeps its own reference to the listener it serves.
			var listener = lua_;
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						// GetContext blocks until a request arrives. It throws once Dispose stops
						// the listener, and the thread then ends.
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					var body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					string command = (string)((AmfObject)AmfReader.Read(body.ToArray())).Properties["cmd"];
					Dictionary<string, object> reply;
					lock (commands_)
					{
						commands_.Add(command);
						// A copy is sent so that adding status never changes replies_. An unknown
						// command gets a reply of status alone.
						reply = new Dictionary<string, object>(replies_.TryGetValue(command, out var set) ? set : new Dictionary<string, object>());
					}
					reply["status"] = 0;
					byte[] bytes = AmfWriter.Write(reply);
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		int Count(string command)
		{
			lock (commands_)
				return commands_.Count(c => c == command);
		}

		/// <summary>
		/// The services a state with a Server gets from GameStateSwitcher, without the content
		/// download (the content is already in ContentMap).
		/// </summary>
		void StartState(GameState state, GameStateType type)
		{
			SingletonManager.Init();
			SingletonManager.Add(new PermanentUnityEvent(), true);
			SingletonManager.Add(new HttpService(), true);
			SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
			SingletonManager.Add(new Server());
			SingletonManager.Add(new PVPInstancesManager());
			state.type = type;
			// The state is registered both as GameState and as its own type, so lookups by either
			// type find it.
			SingletonManager.Add(typeof(GameState), state);
			SingletonManager.Add(state.GetType(), state);
			// Init runs before DataLoaded, so the managers are set up when their data-loaded step
			// runs.
			SingletonManager.InitiatePhase(SingletonPhase.Init);
			SingletonManager.InitiatePhase(SingletonPhase.DataLoaded);
		}

		[Fact]
		public void AnInitialMessageComesBackWhole()
		{
			var sent = new InitialMessage
			{
				spawnPosition = new Vector3(24, 40, 24),
				spawnRotation = new Vector3(0, 180, 0),
				player = new PlayerInfo { userId = -1, persId = "3", name = "Ann", skinId = 2 },
				playerLooksMessage = new PlayerLooksMessage { userId = 7, hand = 65535 },
				slots = new[] { new SlotModel { name = "p0", index = 0, count = 5, artikul = 1 } },
				loot = new[] { new PlayerLootItem(9, 4, 2, new Vector3(1.5f, 2, 3)) },
				startTime = 1700000000,
			};
			var writer = new NetworkWriter();
			// Wrapping the message in ActorsCountMessage serialises it as an element of the
			// initial array, the way the player list sends it.
			new ActorsCountMessage { initial = new[] { sent } }.Serialize(writer);

			var got = new NetworkReader(writer.ToArray()).ReadMessage<ActorsCountMessage>().initial.Single();

			Assert.Equal(sent.spawnRotation, got.spawnRotation);
			Assert.Equal((-1, "3", "Ann", 2), (got.player.userId, got.player.persId, got.player.name, got.player.skinId));
			// 65535 is the largest ushort value, so the hand field has to keep its full range.
			Assert.Equal((7, (ushort)65535), (got.playerLooksMessage.userId, got.playerLooksMessage.hand));
			Assert.Equal(("p0", 5, (ushort)1), (got.slots.Single().name, got.slots.Single().count, got.slots.Single().artikul));
			var loot = got.loot.Single();
			Assert.Equal((9, (ushort)4, 2, new Vector3(1.5f, 2, 3)), (loot.lootId, loot.artikulId, loot.count, loot.position));
			Assert.Equal(1700000000, got.startTime);
		}

		/// <summary>
		/// The shared-island state connected to a UNet server of the test's own; returns the
		/// server's end of the connection.
		/// </summary>
		static NetworkConnection ConnectSharedIsland()
		{
			// The UNet server listens, and the port it uses is read back from listenPort.
			Assert.True(NetworkServer.Listen(0));
			NetworkConnection client = null;
			// The server-side connection is captured when the client connects. Tests send messages
			// through it.
			NetworkServer.RegisterHandler(MsgType.Connect, m => client = m.conn);
			DataStorage.unetUrl = "127.0.0.1";
			DataStorage.unetPort = NetworkServer.listenPort;
			// Nothing answers there, so the state stays in its Init phase (no map, no connect task).
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", FreePort());
			GameStateSwitcher.LoadGameStateAsync(GameStateType.CommonIsland);
			var server = SingletonManager.Get<Server>();
			bool connected = false;
			server.Connected += (s, e) => connected = true;
			server.Connect();
			// Both ends must see the connection before any message is sent.
			RunFramesUntil(() => client != null && connected, TimeoutSeconds);
			return client;
		}

		[Fact]
		public void RemotePlayersJoinAndLeaveWithThePlayerList()
		{
			NetworkConnection client = ConnectSharedIsland();

			// The initial data makes user 5 the local player, so the player list below gives
			// remote actors only for 7 and 9.
			client.Send(ServerToClientMessageId.SEND_INITIAL_DATA, new InitialMessage { player = new PlayerInfo { userId = 5 }, playerLooksMessage = new PlayerLooksMessage() });
			client.Send(ServerToClientMessageId.ACTORS_COUNT_CHANGED, PlayerList(5, 7, 9));
			var remote = SingletonManager.Get<PlayerManager>().RemotePlayerActors;
			RunFramesUntil(() => remote.Count == 2, TimeoutSeconds);
			Assert.Equal(new[] { 7, 9 }, remote.Keys.OrderBy(k => k));
			Assert.Equal("player 7", remote[7].Nickname);
			var left = remote[7];

			// User 7 is gone from the list and 11 is new. The sweep must remove 7 and add 11.
			client.Send(ServerToClientMessageId.ACTORS_COUNT_CHANGED, PlayerList(5, 9, 11));
			RunFramesUntil(() => remote.ContainsKey(11), TimeoutSeconds);
			Assert.Equal(new[] { 9, 11 }, remote.Keys.OrderBy(k => k));
			// Unity's == null is true for a destroyed GameObject, so this shows the leaving
			// player's object was destroyed.
			Assert.True(left.GameObject == null);
		}

		[Fact]
		public void TheNearestRemotePlayerIsTargetedAndReplacedOrRemainingActorsAreDisposed()
		{
			// Nothing answers there, so the state stays in its Init phase.
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", FreePort());
			GameStateSwitcher.LoadGameStateAsync(GameStateType.CommonIsland);
			var players = SingletonManager.Get<PlayerManager>();
			var far = players.AddRemoteActor(7, "7", new Vector3(0, 0, 15), "player 7", 1);
			var near = players.AddRemoteActor(9, "9", new Vector3(0, 0, 5), "player 9", 1);

			// The near player is at distance 5 and the far one at 15, measured from the origin.
			Assert.Same(near, players.TargetManager.GetTargetByDistance(Vector3.zero).TargetActor);

			// Adding user 9 again replaces the actor, and the old actor's GameObject is destroyed.
			var again = players.AddRemoteActor(9, "9", new Vector3(0, 0, 5), "player 9", 1);
			Assert.True(near.GameObject == null);
			// Dispose destroys the actors that are still registered.
			players.Dispose();
			Assert.True(far.GameObject == null && again.GameObject == null);
		}

		[Fact]
		public void ADisposedPvpManagerNoLongerLeavesTheStateOnADisconnect()
		{
			NetworkConnection client = ConnectSharedIsland();
			GameState state = SingletonManager.Get<GameState>();

			SingletonManager.Get<PVPInstancesManager>().Dispose();
			client.Send(ServerToClientMessageId.DISCONNECTED, new NullMessage());
			// Thirty frames give the DISCONNECTED message time to arrive, which would switch
			// states if the manager still reacted to it.
			RunFrames(30);

			Assert.Same(state, SingletonManager.Get<GameState>());
		}

		[Fact]
		public void ADisposedSharedIslandServerReportsNoTimeout()
		{
			NetworkConnection client = ConnectSharedIsland();
			var server = SingletonManager.Get<Server>();
			bool started = false;
			server.SyncStarted += (s, e) => started = true;
			client.Send(ServerToClientMessageId.SEND_INITIAL_DATA, new InitialMessage { player = new PlayerInfo { userId = 5 }, playerLooksMessage = new PlayerLooksMessage() });
			// A final scene status after the initial data starts the sync that the test waits for.
			client.Send(ServerToClientMessageId.SCENE_STATUS_CHANGED, new LocationStatusMessage
			{
				actorsStatus = new ActorStatusMessage[0], changedVoxels = new VoxelStateChangeMessage[0], final = true,
			});
			RunFramesUntil(() => started, TimeoutSeconds);
			bool timedOut = false;
			// The handler is attached only after the sync starts.
			server.DisonnectedByTimeout += (s, e) => timedOut = true;

			server.Dispose();
			// This runs as many 0.033 s frames as cover DataStorage.disconnectTime, plus 30 more.
			RunFrames((int)(DataStorage.disconnectTime / 0.033f) + 30);

			Assert.False(timedOut);
		}

		static ActorsCountMessage PlayerList(params int[] userIds)
		{
			return new ActorsCountMessage
			{
				initial = userIds.Select(id => new InitialMessage
				{
					player = new PlayerInfo { userId = id, persId = id.ToString(), name = "player " + id, skinId = 1 },
					playerLooksMessage = new PlayerLooksMessage { userId = id },
				}).ToArray(),
			};
		}

		[Fact]
		public void ThePvpListGivesEachInstanceItsAddressAndEndTime()
		{
			StartLua();
			var instance = new Dictionary<string, object>
			{
				{ "client_ip", "127.0.0.1" }, { "client_port", 10002 }, { "fork_id", "fork1" }, { "island_id", 1 },
				{ "players", 3 }, { "start_time", 1000 },
			};
			// pvp_instances answers with a list holding the one instance above.
			replies_["pvp_instances"] = new Dictionary<string, object> { { "list", new List<object> { instance } } };
			StartState(new GameState(), GameStateType.PrivateIsland);
			var pvp = SingletonManager.Get<PVPInstancesManager>();
			bool received = false;
			pvp.PVPInstancesReceived += (s, e) => received = true;

			pvp.GetPVPInstances(1);
			RunFramesUntil(() => received, TimeoutSeconds);

			PVPInstanceModel model = pvp.PVPInstances.Values.Single();
			Assert.Equal(("fork1", 1, "127.0.0.1", 10002, 3), (model.forkId, model.islandId, model.clientIp, model.port, model.players));
			// The end time is the instance's start_time plus the ttl of common island 1: 1000 +
			// ttl.
			Assert.Equal(1000 + ContentMap.CommonIslands[1].ttl, model.endTime);
		}

		[Fact]
		public void LimboChecksFourTimesThenGoesHome()
		{
			StartLua();
			// Every pvp_check reply holds an empty pvp_info.
			replies_["pvp_check"] = new Dictionary<string, object> { { "pvp_info", new Dictionary<string, object>() } };
			int deployPort;
			// The deploy server serves the content and the private island that limbo falls back
			// to.
			deploy_ = StartGameServer(out deployPort);
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", deployPort);
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "mc-pvp-" + Guid.NewGuid().ToString("N"));
			GameStateSwitcher.LoadGameStateAsync(GameStateType.LimboIsland);

			// The limbo state goes on checking until it gives up and the private island loads.
			RunFramesUntil(() => SingletonManager.TryGet(out GameState state) && state.type == GameStateType.PrivateIsland, TimeoutSeconds);

			// Exactly four checks were made, and none of them led to a pvp_entry.
			Assert.Equal(4, Count("pvp_check"));
			Assert.Equal(0, Count("pvp_entry"));
		}
	}
}
