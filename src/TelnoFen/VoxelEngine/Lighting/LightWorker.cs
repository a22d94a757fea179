/*
 * Spreads light through a chunk: a breadth-first flood from every lit voxel of the chunk and
 * from the lit cells just across its faces, losing LightStep per cell on each channel, through
 * transparent voxels only. Only the given chunk is written. One worker is used by one thread.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.VoxelEngine.Lighting
{
	public class LightWorker
	{
		public const byte MaxLight = 255;
		public const int LightStep = 17;

		private readonly Queue<int> queue_ = new Queue<int>();
		private readonly VoxelWrap current_ = new VoxelWrap();
		private readonly VoxelWrap next_ = new VoxelWrap();
		private VoxelManager voxelManager_;

		public void Spread(VoxelChunkLit chunk)
		{
			if (!chunk.HasMap)
			{
				return;
			}
			queue_.Clear();
			for (int i = 0; i < 4096; i++)
			{
				chunk.GetVoxel(i, current_);
				Color32 light = current_.light;
				if ((light.r | light.g | light.b | light.a) != 0)
				{
					queue_.Enqueue(i);
				}
				if (!current_.Transparency)
				{
					continue;
				}
				VoxelKey key = VoxelMath.IndexToKeyHex(i);
				for (byte side = 0; side < 6; side++)
				{
					if (VoxelMath.KeyToIndexHex(key + BoxSide.GetDirection(side)) >= 0)
					{
						continue;
					}
					chunk.GetNeighbour(next_, key.x, key.y, key.z, side);
					if (Raise(current_, VoxelChunkRenderer.LightOf(next_)))
					{
						queue_.Enqueue(i);
					}
				}
			}

			while (queue_.Count > 0)
			{
				int i = queue_.Dequeue();
				chunk.GetVoxel(i, current_);
				Color32 light = current_.light;
				VoxelKey key = VoxelMath.IndexToKeyHex(i);
				for (byte side = 0; side < 6; side++)
				{
					int n = VoxelMath.KeyToIndexHex(key + BoxSide.GetDirection(side));
					if (n < 0)
					{
						continue;
					}
					chunk.GetVoxel(n, next_);
					if (next_.Transparency && Raise(next_, light))
					{
						queue_.Enqueue(n);
					}
				}
			}
		}

		/// <summary>
		/// After an edit at globalKey: recomputes sky light and spread in the chunks of that
		/// column from the edited level down, and marks the other rendered ones for redraw.
		/// </summary>
		public void RecomputeDay(VoxelKey globalKey, int localIndex)
		{
			if (voxelManager_ == null)
			{
				SingletonManager.Get(out voxelManager_);
			}
			int size = voxelManager_.Settings.ChunkSize;
			VoxelKey edited = new VoxelKey(globalKey.x / size, globalKey.y / size, globalKey.z / size);
			for (int level = edited.y; level >= 0; level--)
			{
				var chunk = voxelManager_.GetChunk(new VoxelKey(edited.x, level, edited.z)) as VoxelChunkLit;
				if (chunk == null || !chunk.HasMap || chunk.Empty)
				{
					continue;
				}
				chunk.CalculateDayLight(true);
				Spread(chunk);
				if (level != edited.y && chunk.Is(VoxelChunkState.Rendered))
				{
					chunk.UpdateState(VoxelChunkState.ReadyToUpdate);
				}
			}
		}

		/// <summary>
		/// Raises each channel of the wrap's light to the given light less one step.
		/// </summary>
		private static bool Raise(VoxelWrap wrap, Color32 from)
		{
			Color32 light = wrap.light;
			byte r = Dim(from.r, light.r), g = Dim(from.g, light.g), b = Dim(from.b, light.b), a = Dim(from.a, light.a);
			if (r == light.r && g == light.g && b == light.b && a == light.a)
			{
				return false;
			}
			wrap.light = new Color32(r, g, b, a);
			return true;
		}

		private static byte Dim(byte from, byte current)
		{
			int value = from - LightStep;
			return value > current ? (byte)value : current;
		}
	}
}
