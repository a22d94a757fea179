/*
 * Writes the current world to a map file (path + EXTENSION). Layout, little-endian: MAGIC
 * (ulong), VERSION (uint), the number of stored chunks (int), one ChunkHeader per stored chunk
 * (index3D, then offset and length of the value, rotation and colour channels, all ints), then
 * the channels of each chunk in header order. Every chunk holding a map that is not Empty is
 * stored; chunks without a header read back as Empty.
 */
using System.Collections.Generic;
using System.IO;

namespace TelnoFen.VoxelEngine.MapFile
{
	public class MapFileSerializeTask : MapFileTask
	{
		private readonly string path_;

		public MapFileSerializeTask(string pathWithoutExtension, bool sync)
			: base(sync)
		{
			path_ = pathWithoutExtension + EXTENSION;
		}

		protected override void Perform()
		{
			var chunks = new List<VoxelChunk>();
			for (int i = 0; i < voxelManager.map.Length; i++)
			{
				VoxelChunk chunk = voxelManager.map[i];
				if (chunk.HasMap && !chunk.Empty)
				{
					chunks.Add(chunk);
				}
			}

			using (var writer = new BinaryWriter(File.Create(path_)))
			{
				writer.Write(MAGIC);
				writer.Write(VERSION);
				writer.Write(chunks.Count);

				// The channels are written first and the headers after them, from the lengths
				// actually written: worker threads may still change a chunk (its light) meanwhile.
				int offset = 16 + chunks.Count * ChunkHeader.SIZE;
				writer.Seek(offset, SeekOrigin.Begin);
				var lengths = new int[chunks.Count * 3];
				for (int i = 0; i < chunks.Count; i++)
				{
					lengths[i * 3] = Serialize(GetVoxelValue, 2, chunks[i], writer);
					lengths[i * 3 + 1] = Serialize(GetVoxelRotation, 1, chunks[i], writer);
					lengths[i * 3 + 2] = Serialize(GetVoxelColor, 4, chunks[i], writer);
					Report((i + 1) / (float)chunks.Count);
				}

				writer.Seek(16, SeekOrigin.Begin);
				for (int i = 0; i < chunks.Count; i++)
				{
					int value = lengths[i * 3];
					int rotation = lengths[i * 3 + 1];
					int color = lengths[i * 3 + 2];
					writer.Write(chunks[i].Index3D);
					writer.Write(offset);
					writer.Write(value);
					writer.Write(offset + value);
					writer.Write(rotation);
					writer.Write(offset + value + rotation);
					writer.Write(color);
					offset += value + rotation + color;
				}
			}
			Complete();
		}
	}
}
