/*
 * Base of the generator shapes: a density field (GetValue, positive inside) and a block per key
 * (GetVoxel), both taken at the key's cell centre in the generator's own space, plus the key box
 * the shape covers (region, from CalculateMinMax).
 */
using System;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.VoxelGenerator
{
	[Serializable]
	public abstract class GeneratorObject
	{
		/// <summary>
		/// Largest change GetNoise adds to a value, either way.
		/// </summary>
		private const float NoiseAmplitude = 0.1f;
		/// <summary>
		/// Noise cells are this many voxels wide.
		/// </summary>
		private const float NoiseCell = 4;

		/// <summary>
		/// Block id the shape is made of.
		/// </summary>
		public ushort Material;
		public WrappedTransform transform = new WrappedTransform();
		public Region region = new Region(default(VoxelKey), default(VoxelKey));

		public abstract VoxelKey GetMaxKey();
		public abstract VoxelKey GetMinKey();
		public abstract float WrappedGetValue(VoxelKey key, Vector3 pos);
		public abstract ushort WrappedGetVoxel(VoxelKey key, Vector3 pos);

		public virtual void Validate()
		{
		}

		public void CalculateMinMax()
		{
			region.min = GetMinKey();
			region.max = GetMaxKey();
		}

		public float GetValue(VoxelKey key)
		{
			return WrappedGetValue(key, LocalPosition(key));
		}

		public ushort GetVoxel(VoxelKey key)
		{
			return WrappedGetVoxel(key, LocalPosition(key));
		}

		/// <summary>
		/// Smooth value noise in [-NoiseAmplitude, NoiseAmplitude], fixed for a position.
		/// </summary>
		public float GetNoise(Vector3 position)
		{
			Vector3 p = position / NoiseCell;
			int x = Mathf.FloorToInt(p.x), y = Mathf.FloorToInt(p.y), z = Mathf.FloorToInt(p.z);
			float fx = Smooth(p.x - x), fy = Smooth(p.y - y), fz = Smooth(p.z - z);
			float value = 0;
			for (int i = 0; i < 8; i++)
			{
				int dx = i & 1, dy = (i >> 1) & 1, dz = (i >> 2) & 1;
				float weight = (dx == 1 ? fx : 1 - fx) * (dy == 1 ? fy : 1 - fy) * (dz == 1 ? fz : 1 - fz);
				value += weight * Hash(x + dx, y + dy, z + dz);
			}
			return (value * 2 - 1) * NoiseAmplitude;
		}

		private Vector3 LocalPosition(VoxelKey key)
		{
			return transform.WorldToLocal(key.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f));
		}

		private static float Smooth(float t)
		{
			return t * t * (3 - 2 * t);
		}

		/// <summary>
		/// A number in [0, 1] fixed for a lattice point.
		/// </summary>
		private static float Hash(int x, int y, int z)
		{
			unchecked
			{
				int h = x * 374761393 + y * 668265263 + z * 1274126177;
				h = (h ^ (h >> 13)) * 1274126177;
				return ((h ^ (h >> 16)) & 0xFFFF) / 65535f;
			}
		}
	}
}
