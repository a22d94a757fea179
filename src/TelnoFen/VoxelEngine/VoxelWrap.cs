/*
 * Views one voxel as 8 bytes in a shared VoxelByteArray: value high, value low, rotation, flags,
 * then four light channels. A wrap is moved in place with set(...) rather than rebuilt, so one
 * instance can visit many voxels. While the array is null, getters return defaults and setters do
 * nothing. Visible is not stored in the array; only set, UpdateVisible and the Value setter
 * refresh it, so bytes changed through another wrap are not reflected until one of these runs.
 */
using System;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class VoxelWrap
	{
		/// <summary>
		/// Writes go straight into this buffer, so every wrap over the same index sees them.
		/// </summary>
		public VoxelByteArray byteArray;
		/// <summary>
		/// Byte offset, always eight times the voxel index.
		/// </summary>
		private int index3D_;

		/// <summary>
		/// Absolute offsets of the eight bytes, recomputed whenever Index3D is assigned.
		/// </summary>
		private int CacheOffset_value1;
		private int CacheOffset_value2;
		private int CacheOffset_rotation;
		private int CacheOffset_flags;
		private int CacheOffset_light1;
		private int CacheOffset_light2;
		private int CacheOffset_light3;
		private int CacheOffset_light4;
		/// <summary>
		/// The Value setter reads parent.settings, so parent must be set before Value is written on
		/// a wrap that has an array.
		/// </summary>
		public VoxelChunk parent;
		/// <summary>
		/// No array and index 0, so every read returns its default and Visible stays false.
		/// </summary>
		public VoxelWrap()
		{
			Visible = false;
			setArray(null);
			setIndex3D(0);
		}
		public VoxelWrap(VoxelChunk parent, VoxelByteArray byteArray, int Index3D)
		{
			set(parent, byteArray, Index3D);
		}
		public int Index3D
		{
			get
			{
				return (index3D_ / 8);
			}
			private set
			{
				// A negative index is logged with a stack trace but still stored.
				if (value < 0)
				{
					Log.Error("Ебать хуета меньше нуля: "
						+ value
						+ "\n"
						+ Environment.StackTrace);
				}
				// Voxel index 5 gives offsets 40 to 47.
				index3D_ = value * 8;
				CacheOffset_value1 = index3D_;
				CacheOffset_value2 = index3D_ + 1;
				CacheOffset_rotation = index3D_ + 2;
				CacheOffset_flags = index3D_ + 3;
				CacheOffset_light1 = index3D_ + 4;
				CacheOffset_light2 = index3D_ + 5;
				CacheOffset_light3 = index3D_ + 6;
				CacheOffset_light4 = index3D_ + 7;
			}
		}
		/// <summary>
		/// The array and index must be in place before UpdateVisible, which reads Value through
		/// them.
		/// </summary>
		public void set(VoxelChunk parent, VoxelByteArray byteArray, int Index3D)
		{
			this.parent = parent;
			setArray(byteArray);
			setIndex3D(Index3D);
			UpdateVisible();
		}
		public void set(VoxelWrap wrap)
		{
			parent = wrap.parent;
			setArray(wrap.byteArray);
			setIndex3D(wrap.Index3D);
			UpdateVisible();
		}
		public void setArray(VoxelByteArray byteArray)
		{
			this.byteArray = byteArray;
		}
		public void setIndex3D(int Index3D)
		{
			this.Index3D = Index3D;
		}
		public void UpdateVisible()
		{
			Visible = (Value != 0);
		}
		/// <summary>
		/// Stored big-endian: bytes 0x01, 0x02 read as 258.
		/// </summary>
		public ushort Value
		{
			get
			{
				if (byteArray == null) { return 0; }
				return (ushort)((byteArray[CacheOffset_value1]
					<< 8)
					| byteArray[CacheOffset_value2]);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_value1] = (byte)(value >> 8 & byte.MaxValue);
					byteArray[CacheOffset_value2] = (byte)(value & byte.MaxValue);
					// Writing Value also rewrites the transparency bit and Visible, so these stay
					// consistent with the value.
					ApplyTransperency(value);
					Visible = value != 0;
				}
			}
		}
		public byte Rotation
		{
			get
			{
				if (byteArray == null) { return 0; }
				return byteArray[CacheOffset_rotation];
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_rotation] = value;
				}
			}
		}
		/// <summary>
		/// Value 0 is always transparent; any other value takes its transparent flag from the
		/// parent's settings.
		/// </summary>
		private void ApplyTransperency(ushort value)
		{
			VoxelData data;
			parent.settings.GetVoxelData(value
				, out data);
			Transparency = value == 0
				|| data.transparent;
		}
		public bool Visible
		{
			get;
			private set;
		}
		/// <summary>
		/// Flag bits: 0 transparency, 1 indestructible, 2 light source, 3 light day. With no array
		/// it reads as transparent.
		/// </summary>
		public bool Transparency
		{
			get
			{
				if (byteArray == null) { return true; }
				return VoxelMath.GetBit(byteArray[CacheOffset_flags]
					, 0);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_flags] = VoxelMath.SetBit(byteArray[CacheOffset_flags]
						, 0
						, value);
				}
			}
		}
		public bool Indestructible
		{
			get
			{
				if (byteArray == null) { return false; }
				return VoxelMath.GetBit(byteArray[CacheOffset_flags]
					, 1);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_flags] = VoxelMath.SetBit(byteArray[CacheOffset_flags]
						, 1
						, value);
				}
			}
		}
		public bool LightSrc
		{
			get
			{
				if (byteArray == null) { return false; }
				return VoxelMath.GetBit(byteArray[CacheOffset_flags]
					, 2);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_flags] = VoxelMath.SetBit(byteArray[CacheOffset_flags]
						, 2
						, value);
				}
			}
		}
		public bool LightDay
		{
			get
			{
				if (byteArray == null) { return false; }
				return VoxelMath.GetBit(byteArray[CacheOffset_flags]
					, 3);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_flags] = VoxelMath.SetBit(byteArray[CacheOffset_flags]
						, 3
						, value);
				}
			}
		}

		/// <summary>
		/// Packs the four light bytes as r, g, b, a; with no array it returns black, which converts
		/// to 0,0,0,255.
		/// </summary>
		public Color32 light
		{
			get
			{
				if (byteArray == null) { return Color.black; }
				return new Color32(byteArray[CacheOffset_light1]
					, byteArray[CacheOffset_light2]
					, byteArray[CacheOffset_light3]
					, byteArray[CacheOffset_light4]);
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_light1] = value.r;
					byteArray[CacheOffset_light2] = value.g;
					byteArray[CacheOffset_light3] = value.b;
					byteArray[CacheOffset_light4] = value.a;
				}
			}
		}
		/// <summary>
		/// Reads and writes the same bytes that light packs.
		/// </summary>
		public byte r
		{
			get
			{
				if (byteArray == null) { return 0; }
				return byteArray[CacheOffset_light1];
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_light1] = value;
				}
			}
		}
		public byte g
		{
			get
			{
				if (byteArray == null) { return 0; }
				return byteArray[CacheOffset_light2];
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_light2] = value;
				}
			}
		}
		public byte b
		{
			get
			{
				if (byteArray == null) { return 0; }
				return byteArray[CacheOffset_light3];
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_light3] = value;
				}
			}
		}
		public byte a
		{
			get
			{
				if (byteArray == null) { return 0; }
				return byteArray[CacheOffset_light4];
			}
			set
			{
				if (byteArray != null)
				{
					byteArray[CacheOffset_light4] = value;
				}
			}
		}
		#region Overrides
		#region Object Overrides
		/// <summary>
		/// "Invisible" follows the value without a comma, while each other flag begins with ", ".
		/// </summary>
		public override string ToString()
		{
			return string.Format("Voxel {0} {1}{2}{3}{4}"
				, Value
				, Visible ? string.Empty : "Invisible"
				, Transparency ? ", Transparent" : string.Empty
				, LightSrc ? ", Light source" : string.Empty
				, Indestructible ? ", Indestructable" : string.Empty
				);
		}

		/// <summary>
		/// Appends the eight raw bytes in hex pairs; with extend false or no array it gives the
		/// same text as ToString().
		/// </summary>
		public string ToString(bool extend)
		{
			string light = string.Empty;
			if (extend && byteArray != null)
			{
				light
					= string.Format(", {0:X2}{1:X2} {2:X2}{3:X2}  {4:X2}{5:X2} {6:X2}{7:X2}"
						, byteArray[CacheOffset_value1]
						, byteArray[CacheOffset_value2]
						, byteArray[CacheOffset_rotation]
						, byteArray[CacheOffset_flags]
						, byteArray[CacheOffset_light1]
						, byteArray[CacheOffset_light2]
						, byteArray[CacheOffset_light3]
						, byteArray[CacheOffset_light4]);
			}
			return string.Format("Voxel {0} {1}{2}{3}{4}{5}"
				, Value
				, Visible ? string.Empty : "Invisible"
				, Transparency ? ", Transparent" : string.Empty
				, LightSrc ? ", Light source" : string.Empty
				, Indestructible ? ", Indestructable" : string.Empty
				, light);
		}
		#endregion
		#endregion
	}
}
