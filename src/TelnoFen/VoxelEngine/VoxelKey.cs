/*
 * Integer coordinates of a voxel or a chunk: a global voxel key (0..255 per axis), a chunk key
 * (0..15) or a local key inside a chunk (0..15). Packing into indices is done by VoxelMath.
 */
using System;
using TelnoFen.MagicCraft;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public struct VoxelKey : IEquatable<VoxelKey>
	{
		public int x, y, z;

		/// <summary>
		/// The eight horizontal offsets around a chunk; VoxelEnviroment.Init assigns the same set.
		/// </summary>
		public static VoxelKey[] Neighbours = new[]
		{
			new VoxelKey(-1, 0, -1), new VoxelKey(-1, 0, 0), new VoxelKey(-1, 0, 1), new VoxelKey(0, 0, -1),
			new VoxelKey(0, 0, 1), new VoxelKey(1, 0, -1), new VoxelKey(1, 0, 0), new VoxelKey(1, 0, 1)
		};

		/// <summary>
		/// Unit steps indexed by side: 0 +X, 1 -X, 2 +Y, 3 -Y, 4 +Z, 5 -Z.
		/// </summary>
		public static readonly VoxelKey[] Directions = new[]
		{
			new VoxelKey(1, 0, 0), new VoxelKey(-1, 0, 0), new VoxelKey(0, 1, 0),
			new VoxelKey(0, -1, 0), new VoxelKey(0, 0, 1), new VoxelKey(0, 0, -1)
		};

		public static readonly VoxelKey KeyPY = new VoxelKey(0, 1, 0);
		public static readonly VoxelKey KeyNY = new VoxelKey(0, -1, 0);

		public VoxelKey(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Floors each component, so a position inside a cell gives that cell's key.
		/// </summary>
		public VoxelKey(Vector3 v)
		{
			x = Mathf.FloorToInt(v.x);
			y = Mathf.FloorToInt(v.y);
			z = Mathf.FloorToInt(v.z);
		}

		public void Set(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 ToVector3()
		{
			return new Vector3(x, y, z);
		}

		public StringDic ToRequest()
		{
			StringDic dic = new StringDic();
			dic[LuaServerKeys.X] = x;
			dic[LuaServerKeys.Y] = y;
			dic[LuaServerKeys.Z] = z;
			return dic;
		}

		public string ToPositionId()
		{
			return x + "_" + y + "_" + z;
		}

		/// <summary>
		/// True when the key lies inside the world, which is 16 chunks on each axis.
		/// </summary>
		public bool InRange(VoxelManager m)
		{
			int size = m.Settings.ChunkSize * 16;
			return x >= 0 && x < size && y >= 0 && y < size && z >= 0 && z < size;
		}

		public bool Equals(VoxelKey other)
		{
			return x == other.x && y == other.y && z == other.z;
		}

		public override bool Equals(object obj)
		{
			return obj is VoxelKey && Equals((VoxelKey)obj);
		}

		public override int GetHashCode()
		{
			return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
		}

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2})", x, y, z);
		}

		public static VoxelKey operator +(VoxelKey a, VoxelKey b)
		{
			return new VoxelKey(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static VoxelKey operator -(VoxelKey a, VoxelKey b)
		{
			return new VoxelKey(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static VoxelKey operator *(VoxelKey a, int k)
		{
			return new VoxelKey(a.x * k, a.y * k, a.z * k);
		}

		/// <summary>
		/// A world position plus a key; the position is floored first.
		/// </summary>
		public static VoxelKey operator +(Vector3 a, VoxelKey b)
		{
			return new VoxelKey(a) + b;
		}
	}
}
