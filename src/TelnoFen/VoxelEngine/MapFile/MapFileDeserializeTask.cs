/*
 * Reads the header table of a map file (layout in MapFileSerializeTask) into ChunksHeaders,
 * indexed by chunk Index3D, and marks every chunk without stored data Empty. With
 * readAllChunks set, every stored chunk is loaded at once.
 */
using System.IO;

namespace TelnoFen.VoxelEngine.MapFile
{
	/// <summary>
	/// Checks the magic number and version, then reads the stored count of headers and files each
	/// one under its index3D. It then walks all 4096 slots of voxelManager.map in index order, so
	/// progress and Complete cover the whole table even when few chunks are stored.
	/// </summary>
	public class MapFileDeserializeTask : MapFileTask
	{
		public bool readAllChunks;

		public Array3D<ChunkHeader> ChunksHeaders { get; private set; }

		public MapFileDeserializeTask(Stream stream, bool sync)
			: base(sync)
		{
			this.stream = stream;
		}

		protected override void Perform()
		{
			var reader = new BinaryReader(stream);
			// The || short-circuits, so the version is read only after the magic matched.
			if (reader.ReadUInt64() != MAGIC || reader.ReadUInt32() != VERSION)
			{
				throw new InvalidDataException("Not a map file of version " + VERSION);
			}

			ChunksHeaders = new Array3D<ChunkHeader>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var header = new ChunkHeader
				{
					index3D = reader.ReadInt32(),
					valueStart = reader.ReadInt32(),
					valueLength = reader.ReadInt32(),
					rotationStart = reader.ReadInt32(),
					rotationLength = reader.ReadInt32(),
					colorStart = reader.ReadInt32(),
					colorLength = reader.ReadInt32()
				};
				// If an index3D repeats, the header read last is kept.
				ChunksHeaders[header.index3D] = header;
			}

			for (int i = 0; i < ChunksHeaders.Length; i++)
			{
				VoxelChunk chunk = voxelManager.map[i];
				ChunkHeader header = ChunksHeaders[i];
				chunk.Empty = header == null;
				if (header != null && readAllChunks)
				{
					chunk.Init(false);
					ReadChunkData(chunk, reader, header);
				}
				// Slot 0 reports 1/4096 and the last slot reports 1.
				Report((i + 1) / (float)ChunksHeaders.Length);
			}
			Complete();
		}

		public static void ReadChunkData(VoxelChunk chunk, BinaryReader reader, ChunkHeader header)
		{
			// The widths of 2, 1 and 4 bytes per voxel and this channel order are the same as the
			// serializer's.
			Deserialize(SetVoxelValue, 2, chunk, reader, header.valueStart, header.valueLength);
			Deserialize(SetVoxelRotation, 1, chunk, reader, header.rotationStart, header.rotationLength);
			Deserialize(SetVoxelColor, 4, chunk, reader, header.colorStart, header.colorLength);
		}
	}
}
