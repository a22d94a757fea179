/*
 * A flat 16x16x16 array (4096 entries) addressed by index or by key, with the same packing as
 * VoxelMath.KeyToIndexHex. Keys outside 0..15 read as default.
 */
namespace TelnoFen.VoxelEngine
{
	public class Array3D<T>
	{
		private readonly T[] data_ = new T[4096];

		public int Length
		{
			get { return data_.Length; }
		}

		public T this[int index]
		{
			get { return data_[index]; }
			set { data_[index] = value; }
		}

		public T Get(int x, int y, int z)
		{
			int index = VoxelMath.KeyToIndexHex(x, y, z);
			return index < 0 ? default(T) : data_[index];
		}
	}
}
