// The offline sandbox (issues 9, 12): the shipped map picked from the SourceMaps list, a block removed
// (creative right click) and one placed, the sandbox's save key writing SavedMaps/NewMap_<time>
// through the map serializer, and that file picked from the list again with both changes; flight
// into the ground. The deploy host of the game server stand-in (started in-process) serves the content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using GameServer;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.GameStates;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.VoxelEngine;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	[Collection("Engine")]
	public class SandboxTests : IDisposable
	{
		const ushort Stone = 3;
		const int TimeoutSeconds = 30;

		readonly string dir_ = Path.Combine(Path.GetTempPath(), "mc-sandbox-" + Guid.NewGuid().ToString("N"));
		readonly string dataPath_ = Application.dataPath;
		readonly string deployUrl_ = ServerConfig.DEPLOY_BASE_URL;
		HttpListener listener_;

		public SandboxTests()
		{
			ResetGame();
		}

		public void Dispose()
		{
			ResetGame();
			listener_.Close();
			Application.dataPath = dataPath_;
			ServerConfig.DEPLOY_BASE_URL = deployUrl_;
			Directory.Delete(dir_, true);
		}

		/// <summary>
		/// Starts the sandbox, clicks the map's button in its list and waits for the chunks around
		/// the spawn point (x and z 16..31) to be meshed.
		/// </summary>
		static VoxelManager OpenMap(string name)
		{
			GameStateSwitcher.LoadGameStateAsync(GameStateType.OfflineSandbox);
			UILabel button = null;
			RunFramesUntil(() => (button = Engine.RootObjects.SelectMany(o => o.GetComponentsInChildren<UILabel>())
				.FirstOrDefault(l => l.text == name)) != null, TimeoutSeconds);
			button.gameObject.SendMessage("OnClick");
			var manager = SingletonManager.Get<VoxelManager>();
			RunFramesUntil(() => SingletonManager.Get<QueueManager>().DefaultQueue.IsIdle
				&& manager.map[VoxelMath.KeyToIndexHex(1, 1, 1)].State == VoxelChunkState.Rendered
				&& manager.map[VoxelMath.KeyToIndexHex(1, 2, 1)].State == VoxelChunkState.Rendered, TimeoutSeconds);
			return manager;
		}

		static Dictionary<VoxelKey, ushort> Values(VoxelManager manager)
		{
			var values = new Dictionary<VoxelKey, ushort>();
			var wrap = new VoxelWrap();
			for (int x = 16; x < 32; x++)
				for (int y = 16; y < 48; y++)
					for (int z = 16; z < 32; z++)
					{
						var key = new VoxelKey(x, y, z);
						manager.GetVoxel(wrap, key);
						values[key] = wrap.Value;
					}
			return values;
		}

		static void Press(Action<bool> input)
		{
			input(true);
			Engine.Frame(0.033f);
			input(false);
			RunFrames(2);
		}

		/// <summary>
		/// Starts the game server stand-in and gives the game a data folder of the test's own.
		/// </summary>
		void StartServerAndData()
		{
			int port;
			listener_ = StartGameServer(out port);
			string deploy = DeployHost.FindDeployDir();
			ServerConfig.DEPLOY_BASE_URL = string.Format("http://127.0.0.1:{0}/", port);
			// The repo's prefab views and shipped map, beside a data folder of the test's own.
			string root = Path.GetDirectoryName(deploy);
			Directory.CreateDirectory(Path.Combine(dir_, "Assets", "Resources"));
			foreach (string file in Directory.GetFiles(Path.Combine(root, "Assets", "Resources")))
				File.Copy(file, Path.Combine(dir_, "Assets", "Resources", Path.GetFileName(file)));
			Directory.CreateDirectory(Path.Combine(dir_, "SourceMaps"));
			File.Copy(Path.Combine(root, "SourceMaps", "SmallIsland.mcm"), Path.Combine(dir_, "SourceMaps", "SmallIsland.mcm"));
			Application.dataPath = Path.Combine(dir_, "Assets");
		}

		[Fact]
		public void MapSavedWithTheSaveKeyLoadsAgainWithARemovedAndAPlacedBlock()
		{
			StartServerAndData();
			var manager = OpenMap("SmallIsland");
			var before = Values(manager);
			// Fly a second back and left, look straight down and remove the block below.
			Input.SetAxis(InputAxisName.VERTICAL, -1f);
			Input.SetAxis(InputAxisName.HORIZONTAL, -1f);
			RunFrames(30);
			Input.SetAxis(InputAxisName.VERTICAL, 0f);
			Input.SetAxis(InputAxisName.HORIZONTAL, 0f);
			Press(on => Input.SetAxis(InputAxisName.MOUSE_Y, on ? -45f : 0f));
			Press(on => Input.SetMouseButton(1, on));
			// Take the stone from the creative backpack into the hand, look up a little and place it.
			var slots = SingletonManager.Get<SlotManager>();
			slots.MoveSlotContents(slots.slots['b'].First(s => s.artikul == Stone), slots.slots['p'][0], 999);
			slots.SelectSlot(slots.slots['p'][0]);
			Press(on => Input.SetAxis(InputAxisName.MOUSE_Y, on ? 15f : 0f));
			Press(on => Input.SetMouseButton(0, on));
			var edited = Values(manager);
			var changed = before.Keys.Where(k => before[k] != edited[k]).ToList();
			Assert.Equal(2, changed.Count);
			Assert.Single(changed, k => edited[k] == 0);
			Assert.Single(changed, k => before[k] == 0 && edited[k] == Stone);

			Press(on => Input.SetKey(KeyCode.F5, on));
			string saved = Directory.GetFiles(Path.Combine(dir_, "SavedMaps"), "NewMap_*.mcm").Single();
			File.Copy(saved, Path.Combine(dir_, "SourceMaps", Path.GetFileName(saved)));

			var reloaded = Values(OpenMap(Path.GetFileNameWithoutExtension(saved)));
			Assert.All(changed, k => Assert.Equal(edited[k], reloaded[k]));
		}

		[Fact]
		public void FlyingDownIntoTheGroundStopsOnItsTop()
		{
			StartServerAndData();
			var manager = OpenMap("SmallIsland");
			Input.SetAxis(InputAxisName.VERTICAL, -1f);
			Input.SetAxis(InputAxisName.HORIZONTAL, -1f);
			RunFrames(30);
			Input.SetAxis(InputAxisName.HORIZONTAL, 0f);
			Press(on => Input.SetAxis(InputAxisName.MOUSE_Y, on ? -45f : 0f));
			Transform player = SingletonManager.Get<PlayerManager>().PlayerActor.GameObject.transform;
			Vector3 start = player.position;
			// Flight follows the view: straight down into the ground.
			Input.SetAxis(InputAxisName.VERTICAL, 1f);
			RunFrames(60);
			Input.SetAxis(InputAxisName.VERTICAL, 0f);
			Vector3 end = player.position;
			Assert.True(Mathf.Abs(end.x - start.x) < 0.5f && Mathf.Abs(end.z - start.z) < 0.5f, end.ToString());
			Assert.True(end.y < start.y - 1 && end.y == Mathf.Floor(end.y), end.ToString());
			var wrap = new VoxelWrap();
			manager.GetVoxel(wrap, new VoxelKey(end + Vector3.down * 0.5f));
			Assert.NotEqual(0, wrap.Value);
		}
	}
}
