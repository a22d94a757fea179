/*
 * The six sides of a voxel, numbered 0 +X, 1 -X, 2 +Y, 3 -Y, 4 +Z, 5 -Z, with each side's unit
 * step and its opposite side.
 */
namespace TelnoFen.VoxelEngine
{
	public static class BoxSide
	{
		public static readonly byte[] sides = { 0, 1, 2, 3, 4, 5 };
		public static readonly byte[] mirror = { 1, 0, 3, 2, 5, 4 };

		public static VoxelKey GetDirection(byte side)
		{
			return VoxelKey.Directions[side];
		}
	}
}
