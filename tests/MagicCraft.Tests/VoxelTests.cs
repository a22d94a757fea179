// The voxel engine: the map codec and file, key maths, meshing, light, and the chunk pipeline
// (initial load on worker threads, then an edit re-meshed by the runtime). BuildIsland also makes
// the shipped maps: run the map round-trip test with VOXEL_MAKE_MAPS=<repo root> to rewrite them.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.VoxelEngine;
using TelnoFen.VoxelEngine.Lighting;
using TelnoFen.VoxelEngine.MapFile;
using TelnoFen.VoxelGenerator.GenerationComponents;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	[Collection("Engine")]
	public class VoxelTests : IDisposable
	{
		// Block ids of the test tables, as in the content: 1..6, 9 and 11 opaque (3 stone), 7 a
		// transparent red lamp, 8 transparent (glass here).
		const ushort Stone = 3, Lamp = 7, Glass = 8;
		const int TimeoutSeconds = 30;

		readonly string dir_ = Path.Combine(Path.GetTempPath(), "voxel-tests-" + Guid.NewGuid().ToString("N"));

		public VoxelTests()
		{
			ResetGame();
			SingletonManager.Init();
			Directory.CreateDirectory(dir_);
		}

		public void Dispose()
		{
			ResetGame();
			Directory.Delete(dir_, true);
		}

		static VoxelManager AddWorld()
		{
			var manager = SingletonManager.Add(new VoxelManager());
			var settings = manager.Settings;
			settings.dataMap = new VoxelData[12];
			settings.meshBuilders = new MeshBuilder[12];
			settings.defaultMeshBuilders = new BoxBuilder(settings.uvSize);
			foreach (byte side in BoxSide.sides)
				settings.defaultVoxelData.TexUVs[side] = new TextureUV(new Vector2(0, 0), 0);
			for (ushort id = 1; id < 12; id++)
				settings.GetVoxelData(id, id == Lamp || id == Glass).TexUVs = settings.defaultVoxelData.TexUVs;
			settings.AddLightSource(Lamp, "FF0000");
			manager.Init();
			return manager;
		}

		static void Set(VoxelManager manager, int x, int y, int z, ushort id, byte rotation = 0)
		{
			int chunkIndex, index;
			VoxelMath.GlobalKeyToIndex3D(new VoxelKey(x, y, z), out chunkIndex, out index);
			VoxelChunk chunk = manager.map[chunkIndex];
			if (!chunk.HasMap)
				chunk.Init(false);
			chunk.SetVoxel(index, id, false, false, rotation);
		}

		static VoxelWrap At(VoxelManager manager, int x, int y, int z)
		{
			var wrap = new VoxelWrap();
			manager.GetVoxel(wrap, new VoxelKey(x, y, z));
			return wrap;
		}

		/// <summary>
		/// A flat island of size x size columns (content block ids): bedrock (indestructible) on y 0,
		/// stone to y 27, dirt to 30, grass on 31; on it a planks hut, a rotated wood pillar, a torch
		/// and flowers. kind 1 adds a stone tower, kind 2 a stair of stone blocks.
		/// </summary>
		static void BuildIsland(VoxelManager manager, int size, int kind)
		{
			for (int x = 0; x < size; x++)
				for (int z = 0; z < size; z++)
					for (int y = 0; y < 32; y++)
						Set(manager, x, y, z, (ushort)(y == 0 ? 9 : y < 28 ? 3 : y < 31 ? 1 : 2));
			for (int x = 8; x <= 12; x++)
				for (int z = 8; z <= 12; z++)
					for (int y = 32; y < 35; y++)
						if ((x == 8 || x == 12 || z == 8 || z == 12) && !(x == 10 && z == 8 && y < 34))
							Set(manager, x, y, z, 5);
			for (int y = 32; y < 36; y++)
				Set(manager, 20, y, 20, 4, 8);
			Set(manager, 14, 32, 14, 7);
			Set(manager, 16, 32, 18, 8);
			Set(manager, 17, 32, 18, 8);
			if (kind == 1)
				for (int y = 32; y < 40; y++)
					Set(manager, 24, y, 24, 3);
			if (kind == 2)
				for (int step = 0; step < 4; step++)
					Set(manager, 26 + step, 32 + step, 26, 3);
		}

		[Fact]
		public void RunLengthCodecWritesRunsAndRestoresTheChunk()
		{
			var manager = AddWorld();
			VoxelChunk chunk = manager.map[0];
			chunk.Init(false);
			for (int i = 0; i < 100; i++)
				chunk.SetVoxel(i, Stone, false, false);
			chunk.SetVoxel(4095, Glass, false, false);

			var stream = new MemoryStream();
			int length = MapFileTask.Serialize(MapFileTask.GetVoxelValue, 2, chunk, new BinaryWriter(stream));

			// Runs (3 x 100), (0 x 3995), (8 x 1); the all-zero rotation channel writes nothing.
			Assert.Equal(new byte[] { 3, 0, 100, 0, 0, 0, 0x9B, 0x0F, 8, 0, 1, 0 }, stream.ToArray());
			Assert.Equal(length, MapFileTask.GetLength(MapFileTask.GetVoxelValue, 2, chunk));
			Assert.Equal(0, MapFileTask.GetLength(MapFileTask.GetVoxelRotation, 1, chunk));

			VoxelChunk copy = manager.map[1];
			copy.Init(false);
			MapFileTask.Deserialize(MapFileTask.SetVoxelValue, 2, copy, new BinaryReader(new MemoryStream(stream.ToArray())), 0, length);
			var a = new VoxelWrap();
			var b = new VoxelWrap();
			for (int i = 0; i < 4096; i++)
			{
				VoxelKey key = VoxelMath.IndexToKeyHex(i);
				chunk.GetVoxelAt(a, key);
				copy.GetVoxelAt(b, key);
				Assert.Equal(a.Value, b.Value);
				Assert.Equal(a.Transparency, b.Transparency);
			}
			copy.GetVoxelAt(b, VoxelMath.IndexToKeyHex(4095));
			Assert.True(b.Transparency);
		}

		[Fact]
		public void KeysAndIndicesConvertBothWaysAndKeysOutsideGiveMinusOne()
		{
			for (int i = 0; i < 4096; i++)
				Assert.Equal(i, VoxelMath.KeyToIndexHex(VoxelMath.IndexToKeyHex(i)));
			Assert.Equal(-1, VoxelMath.KeyToIndexHex(-1, 0, 0));
			Assert.Equal(-1, VoxelMath.KeyToIndexHex(0, 16, 0));

			int chunkIndex, index;
			VoxelMath.GlobalKeyToIndex3D(new VoxelKey(37, 200, 5), out chunkIndex, out index);
			Assert.Equal(new VoxelKey(2, 12, 0), VoxelMath.IndexToKeyHex(chunkIndex));
			Assert.Equal(new VoxelKey(5, 8, 5), VoxelMath.IndexToKeyHex(index));
			Assert.Equal(new VoxelKey(37, 200, 5), VoxelMath.Index3DToGlobalKey(chunkIndex, index));
		}

		[Fact]
		public void BoxFacesBetweenSolidBlocksAreCulledAndFacesIntoTransparentOnesKept()
		{
			var manager = AddWorld();
			Set(manager, 1, 1, 1, Stone);
			Set(manager, 2, 1, 1, Stone);
			Set(manager, 1, 1, 2, Glass);
			VoxelChunk chunk = manager.map[0];

			var renderer = new VoxelChunkRenderer();
			renderer.Assign(chunk);
			renderer.Render();
			renderer.Flush();

			// Each stone hides the face towards the other; the glass hides the face towards the
			// stone, while that stone keeps its face towards the glass.
			Assert.Equal(15, chunk.views.Sum(v => v.Mesh.vertices.Length) / 4);
		}

		[Fact]
		public void StairFacesGetTheNormalsOfTheBoxFacesTheyLieAlong()
		{
			var data = new VoxelData();
			foreach (byte side in BoxSide.sides)
				data.TexUVs[side] = new TextureUV(new Vector2(0, 0), 0);
			var mesh = new UnityEngine.Mesh();
			new StairBuilder(Vector2.one).BuildSingleVoxel(data, mesh);

			// Both treads face up, the riser and the lower outer face -X; every normal is a unit
			// vector across its quad.
			Assert.Equal(10, mesh.vertices.Length / 4);
			for (int v = 0; v < mesh.vertices.Length; v += 4)
			{
				Vector3 normal = mesh.normals[v];
				Assert.Equal(1f, normal.magnitude, 3);
				Assert.Equal(0f, Vector3.Dot(normal, mesh.vertices[v + 1] - mesh.vertices[v]), 3);
				Assert.Equal(0f, Vector3.Dot(normal, mesh.vertices[v + 3] - mesh.vertices[v]), 3);
			}
			Assert.Equal(new[] { new Vector3(-1, 0, 0), new Vector3(-1, 0, 0), Vector3.up, Vector3.up },
				new[] { mesh.normals[4], mesh.normals[8], mesh.normals[12], mesh.normals[16] });
		}

		[Fact]
		public void LightSpreadsFromASourceAndFromTheSky()
		{
			var manager = AddWorld();
			for (int x = 0; x < 16; x++)
				for (int z = 0; z < 16; z++)
					Set(manager, x, 0, z, Stone);
			Set(manager, 8, 10, 8, Stone);
			Set(manager, 3, 1, 3, Lamp);
			var chunk = (VoxelChunkLit)manager.map[0];

			chunk.FindLight();
			chunk.SpreadLight(new LightWorker());

			Assert.Equal(255, At(manager, 8, 11, 8).a);
			Assert.Equal(255 - LightWorker.LightStep, At(manager, 8, 9, 8).a);
			Assert.Equal(0, At(manager, 8, 0, 8).a);
			Assert.Equal(255, At(manager, 3, 1, 3).r);
			Assert.Equal(255 - 2 * LightWorker.LightStep, At(manager, 5, 1, 3).r);
			Assert.Equal(0, At(manager, 5, 1, 3).g);
		}

		[Fact]
		public void MapWrittenBySerializeTaskReadsBackVoxelForVoxel()
		{
			var manager = AddWorld();
			BuildIsland(manager, 32, 0);
			var lit = new VoxelWrap();
			manager.map[0].GetVoxelAt(lit, 4, 5, 6);
			lit.light = new Color32(1, 2, 3, 4);
			string path = Path.Combine(dir_, "island");

			new MapFileSerializeTask(path, true).Start();
			byte[] bytes = File.ReadAllBytes(path + MapFileTask.EXTENSION);
			Assert.Equal(new byte[] { 0x74, 0x6F, 0x72, 0x72, 0x61, 0x43, 0x63, 0x6D, 2, 0, 0, 0 }, bytes.Take(12).ToArray());
			WriteShippedMaps();

			var written = manager;
			SingletonManager.Dispose();
			SingletonManager.Init();
			var read = AddWorld();
			new VoxelMapFile(bytes, true);

			Assert.True(read.map[VoxelMath.KeyToIndexHex(0, 3, 0)].Empty);
			Assert.False(read.map[VoxelMath.KeyToIndexHex(0, 2, 0)].Empty);
			var a = new VoxelWrap();
			var b = new VoxelWrap();
			for (int x = 0; x < 32; x++)
				for (int z = 0; z < 32; z++)
					for (int y = 0; y < 48; y++)
					{
						written.GetVoxel(a, new VoxelKey(x, y, z));
						read.GetVoxel(b, new VoxelKey(x, y, z));
						Assert.Equal(a.Value, b.Value);
						Assert.Equal(a.Rotation, b.Rotation);
						Assert.Equal(a.light, b.light);
					}
		}

		[Fact]
		public void AMapReadInTheBackgroundEndsWithAnErrorWhenTheBytesAreNoMap()
		{
			AddWorld();
			var task = new MapFileDeserializeTask(new MemoryStream(new byte[16]), false);
			var failed = new System.Threading.ManualResetEventSlim();
			task.Error += (sender, e) => failed.Set();
			task.Start();
			Assert.True(failed.Wait(TimeSpan.FromSeconds(TimeoutSeconds)));
		}

		static void WriteShippedMaps()
		{
			string root = Environment.GetEnvironmentVariable("VOXEL_MAKE_MAPS");
			if (string.IsNullOrEmpty(root))
				return;
			var maps = new[]
			{
				Tuple.Create("deploy/content/maps/island_1", 128, 0),
				Tuple.Create("deploy/content/maps/island_other", 128, 1),
				Tuple.Create("deploy/content/maps/common_1", 128, 2),
				Tuple.Create("SourceMaps/SmallIsland", 32, 0)
			};
			foreach (var map in maps)
			{
				SingletonManager.Dispose();
				SingletonManager.Init();
				BuildIsland(AddWorld(), map.Item2, map.Item3);
				string path = Path.Combine(root, map.Item1);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				new MapFileSerializeTask(path, true).Start();
			}
		}

		[Fact]
		public void InitialLoadMeshesTheChunksAroundThePlayerAndTheRuntimeReMeshesAnEdit()
		{
			string path = Path.Combine(dir_, "island");
			BuildIsland(AddWorld(), 48, 0);
			new MapFileSerializeTask(path, true).Start();
			SingletonManager.Dispose();
			SingletonManager.Init();

			var unityEvent = new UnityEventRuntimeConductor();
			SingletonManager.Add<UnityEvent>(unityEvent);
			unityEvent.Init();
			SingletonManager.Add(new ThreadManager());
			var manager = AddWorld();
			var runtime = SingletonManager.Add(new VoxelEnviromentRuntime());
			SingletonManager.Add(new VoxelEnviroment());
			manager.Settings.mapFile = new VoxelMapFile(File.ReadAllBytes(path + MapFileTask.EXTENSION), false);
			ContentMap.VoxelSettings = new VoxelSettingsEntries { visibilityDistancePC = 20 };
			runtime.Init();
			runtime.OnDataLoaded();

			var load = new LoadInitialChunksTask();
			bool loaded = false;
			load.Completed += (s, e) => loaded = true;
			load.Start();
			RunFramesUntil(() => loaded, TimeoutSeconds);

			VoxelChunk ground = manager.map[VoxelMath.KeyToIndexHex(0, 1, 0)];
			Assert.Equal(VoxelChunkState.Rendered, ground.State);
			int before = ground.views.Sum(v => v.Mesh.vertices.Length) / 4;
			Assert.True(before > 0);

			// The game starts the runtime through VoxelEnviroment.Start once the first chunks are
			// in; that needs the whole game state, so the test calls the runtime's own Start.
			typeof(VoxelEnviromentRuntime).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(runtime, null);
			ground.SetVoxel(VoxelMath.KeyToIndexHex(5, 15, 5), 0, true, true);
			Assert.Equal(VoxelChunkState.ReadyToUpdate, ground.State);
			RunFramesUntil(() => ground.State == VoxelChunkState.Rendered, TimeoutSeconds);

			// The hole loses its top face and shows four sides and the floor below it.
			Assert.Equal(before + 4, ground.views.Sum(v => v.Mesh.vertices.Length) / 4);
			Assert.Equal(255, At(manager, 5, 31, 5).a);
		}

		[Fact]
		public void GeneratorsGiveTheirValuesAndBlocksAtCellCentres()
		{
			var box = new BoxGenerator { SizeX = 4, SizeY = 4, SizeZ = 4, Material = Stone };
			box.CalculateMinMax();
			Assert.Equal(new VoxelKey(-2, -4, -2), box.region.min);
			Assert.Equal(new VoxelKey(2, 4, 2), box.region.max);
			Assert.Equal(Stone, box.GetVoxel(new VoxelKey(1, -2, 0)));
			Assert.Equal(0, box.GetVoxel(new VoxelKey(2, 0, 0)));

			// Cell (6, 0, 0) has its centre 6.54 from the cave's, between Radius 5 and Radius + Bevel 7:
			// a value of 0.23, give or take the noise.
			var cave = new CaveGenerator { Radius = 5, Bevel = 2 };
			Assert.InRange(cave.GetValue(new VoxelKey(6, 0, 0)), 0.13f, 0.34f);
			Assert.Equal(0, cave.GetVoxel(new VoxelKey(0, 0, 0)));

			var flat = new FlatAreaGenerator();
			Assert.Equal(flat.LiquidBlock, flat.GetVoxel(new VoxelKey(0, -2, 0)));
			Assert.Equal(flat.BottomBlock, flat.GetVoxel(new VoxelKey(37, -1, 0)));
			Assert.Equal(0, flat.GetVoxel(new VoxelKey(0, 3, 0)));
		}

		[Fact]
		public void ACaveWithoutBevelHasASharpEdge()
		{
			// A new cave component's Bevel is 0, which Validate keeps: 1 inside the radius and 0
			// outside, give or take the noise.
			var cave = new CaveGenerator { Radius = 5 };
			cave.Validate();
			Assert.InRange(cave.GetValue(new VoxelKey(3, 0, 0)), 0.89f, 1.11f);
			Assert.InRange(cave.GetValue(new VoxelKey(6, 0, 0)), -0.11f, 0.11f);
		}
	}
}
