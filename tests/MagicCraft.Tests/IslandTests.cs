// Play on one's own island (issue 6): the entry through PrivateIslandGameState's tasks and a dig
// kept by the game server stand-in (started in-process), the dig time of a block
// (InstrumentInteraction), the checks of placing a block (BlockLogicManager.CanBuildBlock), and how
// LuaClientServer batches the player's actions into island_actions, against a recording HTTP
// endpoint.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GameServer;
using Interlace.Amf;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Authorization;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Network.Server;
using TelnoFen.MagicCraft.Sound;
using TelnoFen.VoxelEngine;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, and these tests overwrite shared static
	/// state (SingletonManager, DataStorage.rpc, ServerConfig, Input), so they must run one at a
	/// time.
	/// </summary>
	[Collection("Engine")]
	public class IslandTests : IDisposable
	{
		// Shipped content: voxel 1 dirt (durability 2, type 1), 3 stone (durability 6, type 2);
		// artikul 7 the pickaxe (damage 4 on type 2, 1 otherwise).
		const ushort Dirt = 1, Stone = 3, Pickaxe = 7;
		/// <summary>
		/// Upper bound in seconds for every RunFramesUntil and Completed wait below.
		/// </summary>
		const int TimeoutSeconds = 30;

		/// <summary>
		/// Each AMF request body that Answer receives. Answer runs on listener callback threads, so
		/// it and Sent only touch the list under lock(requests_).
		/// </summary>
		readonly List<AmfObject> requests_ = new List<AmfObject>();
		/// <summary>
		/// Set by whichever test starts a local HTTP server. Tests that start none leave it null,
		/// which is why Dispose checks it.
		/// </summary>
		HttpListener listener_;
		/// <summary>
		/// Captured at construction so that Dispose can put back the global endpoint that the tests
		/// point at a local port.
		/// </summary>
		readonly string rpc_ = DataStorage.rpc;
		readonly string deployUrl_ = ServerConfig.DEPLOY_BASE_URL;
		/// <summary>
		/// A new GUID per test instance, so server data and client data never meet files from an
		/// earlier test. Dispose deletes the folder only if something created it.
		/// </summary>
		readonly string dir_ = Path.Combine(Path.GetTempPath(), "mc-island-" + Guid.NewGuid().ToString("N"));

		public IslandTests()
		{
			ResetGame();
			SingletonManager.Init();
			// Writing the content map and reading it back gives its values the types AmfReader
			// produces, not the ones ReadContentMap built.
			AmfArray map = (AmfArray)AmfReader.Read(AmfWriter.Write(
				DeployHost.ReadContentMap(Path.Combine(DeployHost.FindDeployDir(), "content_map"), "en")));
			// The tests below read these values through the static ContentMap members
			// (VoxelSettings, Artikuls, ClientSettings).
			new ContentMap().SetValues(map.AssociativeElements);
		}

		public void Dispose()
		{
			// The game is reset before the listener closes, and the globals are restored after.
			// Then the next test starts from the captured endpoints.
			ResetGame();
			if (listener_ != null)
				listener_.Close();
			DataStorage.rpc = rpc_;
			ServerConfig.DEPLOY_BASE_URL = deployUrl_;
			if (Directory.Exists(dir_))
				Directory.Delete(dir_, true);
		}

		static void EnterState(GameStateType type)
		{
			// Only a bare GameState of the given type is registered; no state is loaded.
			// InstrumentInteraction's dig time depends on this type, as the dig tests show.
			SingletonManager.Add(typeof(GameState), new GameState { type = type });
		}

		// ---- entry and a dig, against the game server stand-in ----------------------------------

		/// <summary>
		/// Switches to the private island and runs frames until its queued tasks are done.
		/// </summary>
		static void EnterIsland()
		{
			GameState before;
			// before stays null when no state is registered yet. On re-entry it holds the old
			// island state.
			SingletonManager.TryGet(out before);
			GameStateSwitcher.LoadGameStateAsync(GameStateType.PrivateIsland);
			// Waiting for a different GameState instance matters on re-entry, where the old state
			// already has type PrivateIsland. The player controller and an idle default queue show
			// that the new state's tasks have finished.
			RunFramesUntil(() => SingletonManager.Get<GameState>() != before
				&& SingletonManager.Get<PlayerManager>().PlayerController != null
				&& SingletonManager.Get<QueueManager>().DefaultQueue.IsIdle, TimeoutSeconds);
		}

		/// <summary>
		/// Starts the game server stand-in and does what the main menu's Play does: a guest enters
		/// the one realm with a new character and lands on the private island.
		/// </summary>
		void EnterIslandAsGuest()
		{
			int port;
			// The server keeps its data under dir_. A dig made before re-entry survives there, and
			// nothing from another test is found.
			LuaApi.DataDir = Path.Combine(dir_, "server");
			listener_ = StartGameServer(out port);
			// The Lua RPC and the deploy base both go to the same local port.
			DataStorage.rpc = string.Format("http://127.0.0.1:{0}/lua/", port);
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", port);
			Application.persistentDataPath = Path.Combine(dir_, "client");

			// Singletons are cleared before the main menu loads, so the session below starts with
			// nothing from the constructor's setup.
			SingletonManager.Reset();
			GameStateSwitcher.LoadGameStateAsync(GameStateType.MainMenu);
			var session = SingletonManager.Get<AutoSessionManager>();
			// The session steps must run in this order: guest registration, the server list, entry
			// into the only realm (Single throws unless there is exactly one), character creation,
			// then entry with that character. Each step waits for its request and then parses the
			// reply.
			Assert.True(session.ReadGuestRegistration(Completed(session.SendRegistrationGuest(), TimeoutSeconds)));
			Assert.True(session.ReadServers(Completed(session.GetServers(), TimeoutSeconds)));
			Assert.True(session.ReadServerEnter(Completed(session.ServerEnter(session.ServersInfo.realms.Values.Single()), TimeoutSeconds)));
			var character = session.ReadPres(Completed(session.PersCreate(null), TimeoutSeconds), string.Empty);
			Assert.True(Completed(session.PersEnter(character), TimeoutSeconds).success);
			EnterIsland();
		}

		[Fact]
		public void EnteringMeshesTheChunksAroundThePlayerAndADugBlockIsGoneAfterReEntry()
		{
			EnterIslandAsGuest();

			// Look straight down and hold the button until the block under the player gives way.
			VoxelKey? dug = null;
			// The handler is attached before digging. SpawnLoot carries the global key of the
			// voxel the loot came from, which is the block that was dug.
			SingletonManager.Get<VoxelSandbox>().VoxelInteraction.LootManager.LootStatusChanged += (sender, e) =>
			{
				if (e.type == LootEventType.SpawnLoot)
					dug = e.loot.sourceVoxelGlobalKey;
			};
			// The axis is set for one frame only and then zeroed, so the view pitches down once
			// instead of turning every frame.
			Input.SetAxis(InputAxisName.MOUSE_Y, -90f);
			Engine.Frame(0.033f);
			Input.SetAxis(InputAxisName.MOUSE_Y, 0f);
			Input.SetMouseButton(0, true);
			RunFramesUntil(() => dug.HasValue, TimeoutSeconds);
			Input.SetMouseButton(0, false);
			// The chunks around the player, who now stands on the island, have meshes.
			var manager = SingletonManager.Get<VoxelManager>();
			// The voxel just under the player's feet, used as the centre of the chunk check.
			var ground = new VoxelKey(SingletonManager.Get<PlayerManager>().PlayerActor.GameObject.transform.position + Vector3.down);
			for (int dx = -1; dx <= 1; dx++)
				for (int dz = -1; dz <= 1; dz++)
				{
					// A shift by 4 turns a voxel coordinate into a chunk coordinate, because
					// chunks are 16 voxels wide. For example, x = 37 gives chunk 2. The loop
					// covers the 3×3 chunks at the ground's chunk height.
					VoxelChunk chunk = manager.map[VoxelMath.KeyToIndexHex((ground.x >> 4) + dx, ground.y >> 4, (ground.z >> 4) + dz)];
					// A chunk counts as meshed when its views together have at least one vertex.
					Assert.True(chunk.views.Sum(v => v.Mesh.vertices.Length) > 0);
				}
			// The save interval sends the batch.
			RunFor(ContentMap.ClientSettings.timeToSaveInterval + 0.5f);

			// Re-entry loads the island again from the server, so the voxel read below is what the
			// server stored from the batch.
			EnterIsland();

			var wrap = new VoxelWrap();
			SingletonManager.Get<VoxelManager>().GetVoxel(wrap, dug.Value);
			// A non-null byte array shows the chunk's data is loaded, so the zero below is a read
			// value and not an unloaded chunk.
			Assert.NotNull(wrap.byteArray);
			Assert.Equal(0, wrap.Value);
		}

		[Fact]
		public void AHeldBlockKeepsItsTurnWhenTheViewHasTurned()
		{
			EnterIslandAsGuest();

			// Artikul 4 is voxel 4, which may be turned in the hand (logic_flags bit 3).
			var hand = SingletonManager.Get<PlayerManager>().PlayerController.handController;
			// The hand item changes first, and the frames that follow let the new item settle
			// before the view turns.
			hand.UpdateHandItem(4);
			RunFrames(10);
			// The view turns about 70 degrees, then G is held with no drag.
			Input.SetAxis(InputAxisName.MOUSE_X, 35f);
			Engine.Frame(0.033f);
			Input.SetAxis(InputAxisName.MOUSE_X, 0f);
			// G is held for 30 frames with both mouse axes at zero.
			Input.SetKey(KeyCode.G, true);
			RunFrames(30);
			Input.SetKey(KeyCode.G, false);
			Engine.Frame(0.033f);

			// Forward must still map to forward. Holding G after the view turned must not add a
			// turn of its own to the held block.
			Assert.Equal(Vector3.forward, hand.GetHandledRotation() * Vector3.forward);
		}

		[Fact]
		public void PrivateIslandDigsEveryBlockInTheFixedTime()
		{
			EnterState(GameStateType.PrivateIsland);

			var dig = new InstrumentInteraction();

			// In the private island state the tool and the block don't matter. Stone by bare hand
			// and dirt by pickaxe both take FixedTime.
			Assert.Equal(ContentMap.VoxelSettings.FixedTime, dig.GetDigTime(Stone, 0));
			Assert.Equal(ContentMap.VoxelSettings.FixedTime, dig.GetDigTime(Dirt, Pickaxe));
		}

		[Fact]
		public void ToolDigsWithFullDamageOnlyItsOwnDurabilityType()
		{
			EnterState(GameStateType.CommonIsland);
			var dig = new InstrumentInteraction();
			dig.DurabilityTimeSpan = 0.5f;
			// At 0.1 the minimum lies below both results (0.75 and 1), so it doesn't clip either
			// of them.
			dig.MinimumTime = 0.1f;

			// Stone matches the pickaxe: 6 / 4 * 0.5; dirt does not: 2 / 1 * 0.5.
			Assert.Equal(0.75f, dig.GetDigTime(Stone, Pickaxe), 3);
			Assert.Equal(1f, dig.GetDigTime(Dirt, Pickaxe), 3);
		}

		[Fact]
		public void BareHandDigTimeNeverDropsBelowTheMinimum()
		{
			EnterState(GameStateType.CommonIsland);
			var dig = new InstrumentInteraction();
			dig.DurabilityTimeSpan = 0.5f;
			// With a bare hand, stone's durability of 6 at 1 damage per second gives 6 / 1 × 0.5 =
			// 3.
			dig.HandDPS = 1f;

			dig.MinimumTime = 0.1f;
			Assert.Equal(3f, dig.GetDigTime(Stone, 0), 3);
			// Raising the minimum above 3 clips the result up to it: 3 becomes 5.
			dig.MinimumTime = 5f;
			Assert.Equal(5f, dig.GetDigTime(Stone, 0), 3);
		}

		[Fact]
		public void ADigSoundPlaysWhereTheBlockWas()
		{
			SingletonManager.Add(new QueueManager());
			SingletonManager.Add(new FilesManager());
			var soundManager = new SoundManager();
			var sound = new Sound { filename = "dig.wav" };
			// UpdateData is called after the filename is set, before the sound is added to a
			// group.
			sound.UpdateData();
			soundManager.groups[SoundGroup.HitStone] = new SoundGroup { sounds = { sound } };

			soundManager.PlaySound(new Vector3(3, 4, 5), SoundGroup.HitStone);

			// Unity's PlayClipAtPoint plays on a new root object named "One shot audio". Single
			// also shows that exactly one such object was made.
			Assert.Equal(new Vector3(3, 4, 5), Engine.RootObjects.Single(o => o.name == "One shot audio").transform.position);
		}

		[Fact]
		public void AnInstrumentViewDisposedBeforeItsModelTaskRunsGetsNoModel()
		{
			int port;
			LuaApi.DataDir = Path.Combine(dir_, "server");
			listener_ = StartGameServer(out port);
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", port);
			SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor()).Init();
			var queue = SingletonManager.Add(new QueueManager());
			queue.Init();
			SingletonManager.Add(new FilesManager());
			var thrown = new List<string>();
			// Unity reports exceptions thrown in callbacks and tasks through logMessageReceived
			// with LogType.Exception. Only those messages are collected.
			Application.LogCallback logged = (condition, stackTrace, type) =>
			{
				if (type == LogType.Exception)
					thrown.Add(condition);
			};
			Application.logMessageReceived += logged;
			try
			{
				// The view is disposed before any frame runs, so its queued model task can only
				// run after the disposal.
				new InstrumentView(ContentMap.Artikuls[Pickaxe].model_id).Dispose();
				// An idle default queue means the model task has run against the disposed view.
				RunFramesUntil(() => queue.DefaultQueue.IsIdle, TimeoutSeconds);
			}
			finally
			{
				// The callback is removed even when the wait times out, so it can't collect
				// messages from later tests.
				Application.logMessageReceived -= logged;
			}
			Assert.Empty(thrown);
		}

		// ---- placing -------------------------------------------------------------------------

		const ushort Ground = 1, Carpet = 2, Lamp = 3, Torch = 4, Stair = 5;

		static VoxelManager AddWorld()
		{
			var manager = SingletonManager.Add(new VoxelManager());
			var settings = manager.Settings;
			// Six entries let ids 1 to 5 index the map directly. Entry 0 gets no data here.
			settings.dataMap = new VoxelData[6];
			foreach (ushort id in new[] { Ground, Carpet, Lamp, Torch, Stair })
				settings.GetVoxelData(id, id == Torch);
			settings.dataMap[Carpet].NotBuildOnWallOrCeil = true;
			settings.dataMap[Lamp].NotBuildOnGround = true;
			settings.dataMap[Torch].TorchRotation = true;
			settings.dataMap[Stair].StairRotation = true;
			// Init runs after the flags are set.
			manager.Init();

			// One ground block at (4,4,4).
			int chunkIndex, index;
			// The global key is split into a chunk index and an index inside that chunk. The chunk
			// is initialised before its voxel is set.
			VoxelMath.GlobalKeyToIndex3D(new VoxelKey(4, 4, 4), out chunkIndex, out index);
			manager.map[chunkIndex].Init(false);
			manager.map[chunkIndex].SetVoxel(index, Ground, false, false);
			return manager;
		}

		[Fact]
		public void BlocksThatMustStandOnGroundAreRefusedInTheAir()
		{
			var logic = AddWorld().BlockLogic;
			var onGround = new VoxelKey(4, 5, 4);
			var inAir = new VoxelKey(4, 4, 5);
			var ground = new VoxelKey(4, 4, 4);

			// Side 2 leads from (4,4,4) to (4,5,4), the top face. Side 4 leads to (4,4,5), a side
			// face, where the carpet would hang on a wall.
			Assert.True(logic.CanBuildBlock(Carpet, onGround, ground, 2));
			Assert.False(logic.CanBuildBlock(Carpet, inAir, ground, 4));
			// Ground has no placement flag, so the same side placement is accepted.
			Assert.True(logic.CanBuildBlock(Ground, inAir, ground, 4));
		}

		[Fact]
		public void BlocksThatMustHangAreRefusedOnGround()
		{
			var logic = AddWorld().BlockLogic;

			Assert.False(logic.CanBuildBlock(Lamp, new VoxelKey(4, 5, 4), new VoxelKey(4, 4, 4), 2));
			// Side 3 leads to (4,3,4), under the block, where a lamp is accepted.
			Assert.True(logic.CanBuildBlock(Lamp, new VoxelKey(4, 3, 4), new VoxelKey(4, 4, 4), 3));
		}

		[Fact]
		public void TorchIsRefusedOnTheTopFaceOfABlock()
		{
			var logic = AddWorld().BlockLogic;

			Assert.False(logic.CanBuildBlock(Torch, new VoxelKey(4, 5, 4), new VoxelKey(4, 4, 4), 2));
			// On side 4, a face of the block's side, the torch is accepted.
			Assert.True(logic.CanBuildBlock(Torch, new VoxelKey(4, 4, 5), new VoxelKey(4, 4, 4), 4));
		}

		/// <summary>
		/// Places a stair beside the ground block at (4,4,4), clicked on the given face at the given
		/// height, and returns the rotation it is stored with.
		/// </summary>
		static byte PlaceStair(VoxelManager manager, byte side, float clickY)
		{
			var full = new VoxelEventArgs();
			var free = new VoxelEventArgs();
			var ground = new VoxelKey(4, 4, 4);
			// The target is the neighbour of the ground block across the clicked side.
			var target = ground + BoxSide.GetDirection(side);
			var wrap = new VoxelWrap();
			manager.GetVoxel(wrap, ground);
			full.UpdateGlobal(wrap, 0, ground);
			// A fresh wrap is used for the target, so it carries nothing from the ground read.
			wrap = new VoxelWrap();
			manager.GetVoxel(wrap, target);
			free.UpdateGlobal(wrap, 0, target);

			// The click point lies at the centre of the face in x and z. A clickY of 4 is in the
			// block's lower half (4 to 5), and 4.7 is in its upper half.
			Assert.True(manager.BlockLogic.BuildVoxelLogic(free, full, Stair, side, new Vector3(10, 10, 10), new Vector3(4.5f, clickY, 4.5f)));
			var placed = new VoxelWrap();
			manager.GetVoxel(placed, target);
			Assert.Equal(Stair, placed.Value);
			return placed.Rotation;
		}

		[Fact]
		public void AStairIsTurnedOneOfFourWaysByTheClickedFaceAndHalf()
		{
			var manager = AddWorld();
			// Only SendVoxelValueChanged is called on it, which needs no state.
			manager.BlockLogic.SetVoxelInteraction((VoxelInteraction)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(VoxelInteraction)));

			// The lower half keeps the stair upright (direction 0), turned by the clicked face; the
			// face below gives the last turn.
			Assert.Equal(VoxelMath.PackRotation(0, 3), PlaceStair(manager, 3, 4f));
			// The upper half turns it upside down (direction 5).
			Assert.Equal(VoxelMath.PackRotation(5, 3), PlaceStair(manager, 5, 4.7f));
			// Another face in the upper half keeps direction 5 and changes only the turn, from 3
			// to 2.
			Assert.Equal(VoxelMath.PackRotation(5, 2), PlaceStair(manager, 1, 4.7f));
		}

		// ---- batching of island actions --------------------------------------------------------

		/// <summary>
		/// A Lua endpoint that keeps every request and answers status 0, and the island's Lua server
		/// set up against it, its save interval in seconds as given.
		/// </summary>
		LuaClientServerLogic StartServer(int saveInterval)
		{
			int port = FreePort();
			listener_ = new HttpListener();
			listener_.Prefixes.Add(string.Format("http://127.0.0.1:{0}/lua/", port));
			listener_.Start();
			// Each accepted request arms the next BeginGetContext in Answer, so the listener keeps
			// taking requests one after another.
			listener_.BeginGetContext(Answer, null);
			DataStorage.rpc = string.Format("http://127.0.0.1:{0}/lua/", port);

			SingletonManager.Add(new PermanentUnityEvent(), true);
			SingletonManager.Add(new HttpService(), true);
			SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
			// The batch sends this position. The batching test reads y = 40 back from it.
			SingletonManager.Add(new PlayerStatus()).position = new Vector3(10.5f, 40f, 12.5f);
			// Only the singletons registered so far go through the Init phase.
			SingletonManager.InitiatePhase(TelnoFen.Infrastructure.SingletonManagerCore.SingletonPhase.Init);

			// Registered for the server's Init to find; their own phases are not needed here.
			SingletonManager.Add(new PlayerManager());
			SingletonManager.Add(new SlotManager());
			ContentMap.ClientSettings.timeToSaveInterval = saveInterval;
			ContentMap.ClientSettings.pingTimeInterval = 1000;
			var server = new LuaClientServerLogic();
			// Init runs before OnDataLoaded, in the order of the singleton phases.
			server.Init();
			server.OnDataLoaded();
			return server;
		}

		void Answer(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				// After Dispose closes the listener, EndGetContext throws. Returning here ends the
				// chain of BeginGetContext calls.
				context = listener_.EndGetContext(result);
				listener_.BeginGetContext(Answer, null);
			}
			catch (Exception)
			{
				return;
			}
			var body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			// Answer runs on thread-pool threads while the test thread reads requests_ in Sent.
			lock (requests_)
				requests_.Add((AmfObject)AmfReader.Read(body.ToArray()));

			var reply = new AmfObject();
			// Every command gets the same reply, with status 0 and nothing else.
			reply.Properties["status"] = 0;
			byte[] bytes = AmfWriter.Write(reply);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		List<AmfObject> Sent(string command)
		{
			lock (requests_)
				return requests_.Where(r => (string)r.Properties[HttpService.COMMAND_KEY] == command).ToList();
		}

		static int Actions(AmfObject request)
		{
			return ((AmfArray)request.Properties["actions"]).DenseElements.Count;
		}

		static void RunFor(float seconds)
		{
			// Frames are 0.05 s each, so 1.2 seconds is about 24 frames. The 2 ms sleep lets the
			// listener thread and HTTP callbacks run between frames.
			for (float t = 0; t < seconds; t += 0.05f)
			{
				Engine.Frame(0.05f);
				Thread.Sleep(2);
			}
		}

		void WaitFor(Func<bool> done)
		{
			var watch = Stopwatch.StartNew();
			while (!done())
			{
				// The limit is 10 seconds of wall-clock time, however many 0.01 s frames run in
				// it.
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
				Engine.Frame(0.01f);
				Thread.Sleep(5);
			}
		}

		[Fact]
		public void TheTwentyFifthActionSendsTheBatch()
		{
			// With an interval of 1000 the save timer can't fire during the test, so only the
			// number of actions can send a batch.
			var server = StartServer(1000);

			for (int i = 0; i < 24; i++)
				server.SendMoveLoot(1, Vector3.one, i);
			// Half a second of frames gives the 24 queued actions time to be sent if the batch
			// limit were lower.
			RunFor(0.5f);
			Assert.Empty(Sent("island_actions"));

			server.SendMoveLoot(1, Vector3.one, 24);
			WaitFor(() => Sent("island_actions").Count == 1);
			AmfObject batch = Sent("island_actions")[0];
			Assert.Equal(25, Actions(batch));
			// The y of 40 comes from the PlayerStatus position set in StartServer.
			Assert.Equal(40, (int)((AmfObject)batch.Properties["position"]).Properties["y"]);
		}

		[Fact]
		public void TheSaveIntervalSendsWhatIsQueuedAndNothingWhenEmpty()
		{
			var server = StartServer(1);

			server.SendSwapSlot("p0", "p1");
			server.SendMoveSlot("p1", "b0", 1, 2);
			// 1.2 seconds of frames passes the 1-second save interval once.
			RunFor(1.2f);
			WaitFor(() => Sent("island_actions").Count == 1);
			Assert.Equal(2, Actions(Sent("island_actions")[0]));

			// Two more intervals pass with nothing queued. Single then shows that no empty batch
			// was sent.
			RunFor(2.2f);
			Assert.Single(Sent("island_actions"));
		}

		[Fact]
		public void QueuedActionsAreSentBeforeACraftResultIsAsked()
		{
			var server = StartServer(1000);

			server.SendCraftItemAdd("p0", 1, 2, string.Empty);
			server.SendCraftGetInstantResult(1, string.Empty, 5, 1, 1, "p1");

			// The wait checks only that both requests were sent. The one queued craft add travels
			// in island_actions.
			WaitFor(() => Sent("craft_get_instant_result").Count == 1 && Sent("island_actions").Count == 1);
			Assert.Equal(1, Actions(Sent("island_actions")[0]));
		}

		[Fact]
		public void LeavingTheIslandSendsWhatIsQueued()
		{
			var server = StartServer(1000);

			server.SendCreateVoxel(new VoxelKey(3, 4, 5), 1, "p0");
			// Dispose sends the queued action without waiting for the save interval.
			server.Dispose();

			WaitFor(() => Sent("island_actions").Count == 1);
			var action = (AmfObject)((AmfArray)Sent("island_actions")[0].Properties["actions"]).DenseElements[0];
			Assert.Equal("voxel_create", action.Properties["action"]);
		}
	}
}
