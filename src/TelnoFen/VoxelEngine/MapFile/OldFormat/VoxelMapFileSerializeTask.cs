/*
 * Writes the world in the old raw form beside the map file: path + ".map", a gzip stream of
 * (chunk Index3D as int, the chunk's 32768 map bytes) for every chunk holding a map that is not
 * Empty.
 */
using System.IO;
using System.IO.Compression;

namespace TelnoFen.VoxelEngine.MapFile.OldFormat
{
	public class VoxelMapFileSerializeTask : MapFileTask
	{
		public const string OLD_EXTENSION = ".map";

		private readonly string path_;

		public VoxelMapFileSerializeTask(string path, bool sync)
			: base(sync)
		{
			path_ = path + OLD_EXTENSION;
		}

		protected override void Perform()
		{
			var wrap = new VoxelWrap();
			using (var writer = new BinaryWriter(new GZipStream(File.Create(path_), CompressionMode.Compress)))
			{
				for (int i = 0; i < voxelManager.map.Length; i++)
				{
					VoxelChunk chunk = voxelManager.map[i];
					if (chunk.HasMap && !chunk.Empty)
					{
						chunk.GetVoxel(0, wrap);
						writer.Write(i);
						writer.Write(wrap.byteArray.data);
					}
				}
			}
			Complete();
		}
	}
}
