/*
 * Precomputed keys for the 4096 indices of a 16x16x16 block, so that IndexToKeyHex is a table
 * read. The packing is x | z << 4 | y << 8 (y slowest, so horizontal layers are contiguous).
 */
namespace TelnoFen.VoxelEngine.Lookup
{
	public static class IndexLookup
	{
		public static readonly VoxelKey[] Keys = Build();

		private static VoxelKey[] Build()
		{
			var keys = new VoxelKey[4096];
			for (int i = 0; i < keys.Length; i++)
			{
				keys[i] = new VoxelKey(i & 15, (i >> 8) & 15, (i >> 4) & 15);
			}
			return keys;
		}
	}
}
