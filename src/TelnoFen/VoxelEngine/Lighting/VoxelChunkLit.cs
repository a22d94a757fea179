/*
 * A chunk with light. Per voxel, a is sky light and r, g, b the light of light-source blocks.
 * FindLight sets full sky light down each open column and marks the light sources; SpreadLight
 * floods both into the transparent cells around, one step darker per cell.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine.Lighting
{
	public class VoxelChunkLit : VoxelChunk
	{
		public VoxelChunkLit(VoxelManagerSettings settings, int index3D)
			: base(settings, index3D)
		{
		}

		public void FindLight()
		{
			CalculateDayLight(true);
		}

		public void SpreadLight(LightWorker worker)
		{
			worker.Spread(this);
		}

		/// <summary>
		/// Resets the chunk's light: sky light on every transparent voxel that sees the sky,
		/// source colours on light sources, dark elsewhere. With lookAbove false the sky is taken
		/// as open above the chunk; otherwise the chunks above are searched for a roof.
		/// </summary>
		public void CalculateDayLight(bool lookAbove)
		{
			if (!HasMap)
			{
				return;
			}
			var wrap = new VoxelWrap();
			for (int x = 0; x < chunkSize_; x++)
			{
				for (int z = 0; z < chunkSize_; z++)
				{
					bool open = !lookAbove || SkyReaches(x, z, wrap);
					for (int y = chunkSize_ - 1; y >= 0; y--)
					{
						GetVoxelAt(wrap, x, y, z);
						bool transparent = wrap.Transparency;
						open = open && transparent;
						Color32 source;
						bool isSource = settings.LightSources.TryGetValue(wrap.Value, out source);
						wrap.LightDay = open;
						wrap.LightSrc = isSource;
						wrap.light = new Color32(source.r, source.g, source.b, open ? LightWorker.MaxLight : (byte)0);
					}
				}
			}
		}

		public void CalculateLightsSpread()
		{
			new LightWorker().Spread(this);
		}

		/// <summary>
		/// True when no opaque voxel stands in column (x, z) of the chunks above this one.
		/// </summary>
		private bool SkyReaches(int x, int z, VoxelWrap wrap)
		{
			VoxelKey key = ChunkKey;
			for (int level = key.y + 1; level < settings.LevelSizeY; level++)
			{
				VoxelChunk above = voxelManager_.GetChunk(new VoxelKey(key.x, level, key.z));
				if (above == null || !above.HasMap || above.Empty)
				{
					continue;
				}
				for (int y = 0; y < chunkSize_; y++)
				{
					above.GetVoxelAt(wrap, x, y, z);
					if (!wrap.Transparency)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
