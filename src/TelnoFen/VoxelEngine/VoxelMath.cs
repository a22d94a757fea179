/*
 * Index packing of 16x16x16 blocks (chunks in the world and voxels in a chunk), bit helpers for
 * the flag bytes, and the 24 orientations of the rotation byte (direction * 4 + quarter turn),
 * derived from the ArrayRotator table so that face culling and vertex rotation agree.
 */
using TelnoFen.VoxelEngine.Lookup;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public static class VoxelMath
	{
		/// <summary>
		/// Side a direction's up axis points to, and back: direction 0 is up (+Y), 1 is -X, 2 +Z,
		/// 3 +X, 4 -Z, 5 down.
		/// </summary>
		public static readonly byte[] DirToSide = { 2, 1, 4, 0, 5, 3 };
		public static readonly byte[] SideToDir = { 3, 1, 0, 5, 2, 4 };

		private static readonly Vector3[] sideVectors_ =
		{
			new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0),
			new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1)
		};

		private static readonly Quaternion[] rotations_ = BuildRotations();

		/// <summary>
		/// Packs a 0..15 triple into 0..4095; any coordinate outside 0..15 gives -1.
		/// </summary>
		public static int KeyToIndexHex(int x, int y, int z)
		{
			if ((uint)x > 15 || (uint)y > 15 || (uint)z > 15)
			{
				return -1;
			}
			return x | (z << 4) | (y << 8);
		}

		public static int KeyToIndexHex(VoxelKey k)
		{
			return KeyToIndexHex(k.x, k.y, k.z);
		}

		/// <summary>
		/// The inverse of KeyToIndexHex; an index outside 0..4095 keeps only its low 12 bits
		/// (-1 gives (15, 15, 15)).
		/// </summary>
		public static VoxelKey IndexToKeyHex(int index)
		{
			return IndexLookup.Keys[index & 4095];
		}

		public static void GlobalKeyToIndex3D(VoxelKey global, out int chunkIndex3D, out int index3D)
		{
			chunkIndex3D = KeyToIndexHex(global.x >> 4, global.y >> 4, global.z >> 4);
			index3D = KeyToIndexHex(global.x & 15, global.y & 15, global.z & 15);
		}

		public static VoxelKey Index3DToGlobalKey(int chunkIndex3D, int index3D)
		{
			return IndexToKeyHex(chunkIndex3D) * 16 + IndexToKeyHex(index3D);
		}

		public static bool GetBit(byte b, int bit)
		{
			return (b & (1 << bit)) != 0;
		}

		public static byte SetBit(byte b, int bit, bool value)
		{
			return value ? (byte)(b | (1 << bit)) : (byte)(b & ~(1 << bit));
		}

		public static int DirectionFromRotation(byte rotation)
		{
			return rotation / 4;
		}

		public static byte PackRotation(byte dir, byte turn)
		{
			return (byte)(dir * 4 + turn);
		}

		public static Quaternion GetRotation(byte rotation)
		{
			return rotation < rotations_.Length ? rotations_[rotation] : rotations_[0];
		}

		/// <summary>
		/// The orientation whose up and forward axes lie closest to those of q.
		/// </summary>
		public static byte QuaternionToRotor(Quaternion q)
		{
			Vector3 up = q * new Vector3(0, 1, 0);
			Vector3 forward = q * new Vector3(0, 0, 1);
			byte best = 0;
			float bestScore = float.MinValue;
			for (byte r = 0; r < ArrayRotator<bool>.indexes.Length; r++)
			{
				Vector3 u = sideVectors_[ArrayRotator<bool>.indexes[r][2]];
				Vector3 f = sideVectors_[ArrayRotator<bool>.indexes[r][4]];
				float score = up.x * u.x + up.y * u.y + up.z * u.z + forward.x * f.x + forward.y * f.y + forward.z * f.z;
				if (score > bestScore)
				{
					bestScore = score;
					best = r;
				}
			}
			return best;
		}

		/// <summary>
		/// Rotation r takes model side k to world side indexes[r][k]; the matrix columns are the
		/// images of the model X, Y and Z axes, turned into a quaternion.
		/// </summary>
		private static Quaternion[] BuildRotations()
		{
			var result = new Quaternion[ArrayRotator<bool>.indexes.Length];
			for (int r = 0; r < result.Length; r++)
			{
				byte[] index = ArrayRotator<bool>.indexes[r];
				Vector3 cx = sideVectors_[index[0]];
				Vector3 cy = sideVectors_[index[2]];
				Vector3 cz = sideVectors_[index[4]];
				float m00 = cx.x, m10 = cx.y, m20 = cx.z;
				float m01 = cy.x, m11 = cy.y, m21 = cy.z;
				float m02 = cz.x, m12 = cz.y, m22 = cz.z;
				float trace = m00 + m11 + m22;
				float qx, qy, qz, qw;
				if (trace > 0)
				{
					float s = Mathf.Sqrt(trace + 1f) * 2f;
					qw = 0.25f * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
				}
				else if (m00 > m11 && m00 > m22)
				{
					float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
					qw = (m21 - m12) / s; qx = 0.25f * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
				}
				else if (m11 > m22)
				{
					float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
					qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25f * s; qz = (m12 + m21) / s;
				}
				else
				{
					float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
					qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25f * s;
				}
				result[r] = new Quaternion(qx, qy, qz, qw);
			}
			return result;
		}
	}
}
