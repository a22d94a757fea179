/*
 * Names of the six steps VoxelChunk takes to a neighbour voxel. The numbers are the BoxSide
 * numbers of the side stepped towards: Left raises x (side 0, +X), Right lowers it (side 1, -X).
 */
namespace TelnoFen.VoxelEngine
{
	public static class VoxelDirections
	{
		public const byte Left = 0;
		public const byte Right = 1;
		public const byte Down = 2;
		public const byte Up = 3;
		public const byte Backward = 4;
		public const byte Forward = 5;
	}
}
