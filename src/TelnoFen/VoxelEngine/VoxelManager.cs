/*
 * The voxel world: the 16x16x16 map of lit chunks, the settings and block tables, and the shared
 * services (renderers, light workers, ray walker, block logic, clouds). Settings exist from
 * construction; the chunks are made in Init, once the manager is registered.
 */
using TelnoFen.VoxelEngine.BlockLogic;
using TelnoFen.VoxelEngine.Lighting;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class VoxelManager : Singleton
	{
		public Array3D<VoxelChunk> map;
		public VoxelWorker worker;
		public BlockLogicManager BlockLogic;
		public VoxelChunkRenderManager Renderer;
		public ThreadObjectPool<LightWorker> LightCalculationPool;
		public VoxelClouds Clouds;
		/// <summary>
		/// While set, the player can't change voxels.
		/// </summary>
		public bool lockChanges;

		public VoxelManagerSettings Settings { get; private set; }

		public VoxelManager()
		{
			Settings = new VoxelManagerSettings();
			Renderer = new VoxelChunkRenderManager();
			LightCalculationPool = new ThreadObjectPool<LightWorker>();
			worker = new VoxelWorker(this);
			BlockLogic = new BlockLogicManager(this);
			Clouds = new VoxelClouds(Settings);
		}

		public override void Init()
		{
			base.Init();
			if (Settings.parent == null)
			{
				Settings.parent = new GameObject("VoxelWorld");
			}
			map = new Array3D<VoxelChunk>();
			for (int i = 0; i < map.Length; i++)
			{
				map[i] = new VoxelChunkLit(Settings, i);
			}
		}

		/// <summary>
		/// Points wrap at the voxel of a global key; outside the world the wrap gets no parent.
		/// </summary>
		public void GetVoxel(VoxelWrap wrap, VoxelKey globalKey)
		{
			int chunkIndex, index;
			VoxelMath.GlobalKeyToIndex3D(globalKey, out chunkIndex, out index);
			if (chunkIndex < 0 || index < 0)
			{
				wrap.set(null, null, 0);
				return;
			}
			map[chunkIndex].GetVoxel(index, wrap);
		}

		public VoxelChunk GetNeighbour(VoxelKey chunkKey, byte side)
		{
			return GetChunk(chunkKey + BoxSide.GetDirection(side));
		}

		public VoxelChunk GetChunk(VoxelKey chunkKey)
		{
			return map.Get(chunkKey.x, chunkKey.y, chunkKey.z);
		}
	}
}
