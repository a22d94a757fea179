/*
 * Where one chunk's data lies in a map file: absolute offset and length in bytes of each
 * run-length encoded channel (value, rotation, colour). A length of 0 means the channel is all 0.
 */
namespace TelnoFen.VoxelEngine.MapFile
{
	public class ChunkHeader
	{
		/// <summary>
		/// Bytes of one header in the file: the chunk index and three (offset, length) pairs.
		/// </summary>
		public const int SIZE = 28;

		public int index3D;
		public int valueStart;
		public int valueLength;
		public int rotationStart;
		public int rotationLength;
		public int colorStart;
		public int colorLength;
	}
}
