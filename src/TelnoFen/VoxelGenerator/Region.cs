/*
 * A box of voxel keys from min to max, both corners included.
 */
using TelnoFen.VoxelEngine;

namespace TelnoFen.VoxelGenerator
{
	public class Region
	{
		public VoxelKey min;
		public VoxelKey max;

		public Region(VoxelKey min, VoxelKey max)
		{
			this.min = min;
			this.max = max;
		}

		public bool Test(VoxelKey key)
		{
			return key.x >= min.x && key.x <= max.x
				&& key.y >= min.y && key.y <= max.y
				&& key.z >= min.z && key.z <= max.z;
		}
	}
}
