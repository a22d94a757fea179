/*
 * Defines the shared base for tasks that write map data to a stream or read it back. The
 * constructor takes the VoxelManager singleton and its settings. Start runs the subclass's Perform
 * either on the calling thread or on a BackgroundWorker. Report maps the subclass's own progress
 * into the overall range. The static helpers run-length encode and decode one per-voxel channel of
 * a chunk (value, rotation or colour). A matching getter or setter delegate picks the channel, so
 * one routine serves every channel.
 */
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using UnityEngine;

namespace TelnoFen.VoxelEngine.MapFile
{
    /// <summary>
    /// Общие функции для пакования/распаковки чанка в файл
    /// </summary>
    public abstract class MapFileTask : TelnoFen.Infrastructure.ProgressableTask
    {
        /// <summary>
        /// A getter returns one channel of the voxel at index3d widened to ulong; a setter writes
        /// it back truncated. The wrap is passed in so that one instance can serve every voxel of
        /// the chunk.
        /// </summary>
        public delegate ulong VoxelDataGet(VoxelWrap vox, VoxelChunk chunk, int index3d);
        public delegate void VoxelDataSet(VoxelWrap vox, VoxelChunk chunk, int index3d, ulong data);
        #region Constants
        /// <summary>
        /// Файлы с картами имеют такое расширение.
        /// </summary>
        public const string EXTENSION = ".mcm";
        public const ulong MAGIC = 7882217858639490932UL;

        //Номер версии формата файла карты.
        public const uint VERSION = 2;
        #endregion

        protected VoxelManagerSettings settings;
        protected VoxelManager voxelManager;
        protected Stream stream;

        /// <summary>
        /// Read only by Start: true runs Perform on the caller's thread, false hands it to a
        /// BackgroundWorker.
        /// </summary>
        bool sync_;
        /// <summary>
        /// Every Report value passes through these two fields, so a subclass can place its own 0..1
        /// progress inside a slice of the whole operation.
        /// </summary>
        protected float ProgressOffset = 0;
        protected float ProgressScale = 1;

        protected MapFileTask(bool sync)
        {
            sync_ = sync;
            SingletonManager.Get(out voxelManager);
            this.settings = voxelManager.Settings;
        }

        public override void Start()
        {
            if (sync_)
            {
                Perform();
            }
            else
            {
                // In this branch Start returns at once and Perform runs on a thread-pool thread
                // rather than Unity's main thread.
                BackgroundWorker b = new BackgroundWorker();
                b.DoWork += (s, a) =>
                {
                    Perform();
                };
                // The worker keeps an exception from Perform; it ends the task with Error.
                b.RunWorkerCompleted += (s, a) =>
                {
                    if (a.Error != null)
                        CompleteWithError(a.Error.Message, -1);
                };
                b.RunWorkerAsync();
            }
        }
        protected void Report(float value)
        {
            // Example: with ProgressOffset 0.5 and ProgressScale 0.5, Report(0.4) passes 0.7 to
            // ReportProgress.
            ReportProgress(ProgressOffset + value * ProgressScale);
        }

        protected abstract void Perform();


        /// <summary>
        /// Passing a null writer makes Flush only add up sizes, so the result equals the number of
        /// bytes Serialize would write for the same chunk and getter.
        /// </summary>
        public static int GetLength(VoxelDataGet getter, int dataSize, VoxelChunk chunk)
        {
            return Serialize(getter, dataSize, chunk, null);
        }

        /// <summary>
        /// Run-length encodes the chunk's 4096 voxels in index order as (value, count) pairs, where
        /// value takes dataSize bytes and count is a ushort. Returns the number of bytes; 0 means
        /// nothing was written, either because the chunk is Empty or because every value is 0.
        /// Example: with dataSize 2, if the first 100 voxels are 5 and the rest 0, two runs are
        /// written and 8 is returned.
        /// </summary>
        public static int Serialize(VoxelDataGet getter, int dataSize, VoxelChunk chunk, BinaryWriter writer)
        {
            ulong prev = 0;
            ulong current;
            ushort voxelsequenceLength = 0;
            int length = 0;
            if (chunk.Empty)
            {
                return 0;
            }
            bool emptied = true;
            // One wrap is reused for all 4096 getter calls.
            VoxelWrap voxelWrap = new VoxelWrap();
            for (int i = 0; i < 4096; i++)
            {
                current = getter(voxelWrap, chunk, i);
                if (current != 0)
                {
                    emptied = false;
                }
                if (voxelsequenceLength == 0)
                {
                    prev = current;
                    ++voxelsequenceLength;
                }
                else
                {
                    if (prev == current)
                    {
                        ++voxelsequenceLength;
                    }
                    else
                    {
                        // A changed value closes the current run, which is written before prev is
                        // replaced.
                        Flush(writer, dataSize, prev, voxelsequenceLength, ref length);
                        prev = current;
                        voxelsequenceLength = 1;
                    }
                }
            }

            if (voxelsequenceLength > 4096)
            {
                voxelsequenceLength = 4096;
            }
            // In an all-zero channel the value never changes, so no run has been flushed yet and
            // returning here leaves the writer untouched.
            if (emptied)
            {
                return 0;
            }
            // The last run is never closed inside the loop, so it is written here.
            Flush(writer, dataSize, prev, voxelsequenceLength, ref length);
            return length;
        }

        /// <summary>
        /// Writes the value truncated to dataSize bytes and then the ushort count. length always
        /// grows by dataSize + 2 per run, whether or not a writer is given.
        /// </summary>
        public static void Flush(BinaryWriter writer, int dataSize, ulong value, ushort count, ref int length)
        {
            if (writer != null)
            {
                if (dataSize == 1) writer.Write((byte)value);
                if (dataSize == 2) writer.Write((ushort)value);
                if (dataSize == 4) writer.Write((uint)value);
                if (dataSize == 8) writer.Write(value);
                writer.Write(count);
            }
            length += dataSize + 2;
        }

        /// <summary>
        /// Reads length / (dataSize + 2) runs starting at byte offset start. Each value goes to
        /// setter for count consecutive voxel indices, and j carries on from one run to the next.
        /// Example: length 8 with dataSize 2 gives two runs. A length of 0 returns without touching
        /// the reader. Any exception during reading ends decoding silently, leaving the voxels
        /// filled so far.
        /// </summary>
        public static void Deserialize(VoxelDataSet setter, int dataSize, VoxelChunk chunk, BinaryReader reader, int start, int length)
        {
            ulong value = 0;
            ushort count = 0;
            int a;
            int j = 0;
            int runCount = length / (dataSize + 2);
            if (length == 0)
            {
                return;
            }
            VoxelWrap voxelWrap = new VoxelWrap();
            try
            {
                j = 0;
                // SeekOrigin.Begin makes start an absolute position in the underlying stream, not
                // one relative to the current position.
                reader.BaseStream.Seek(start, SeekOrigin.Begin);
                for (a = 0; a < runCount; ++a)
                {
                    if (dataSize == 1) value = reader.ReadByte();
                    if (dataSize == 2) value = reader.ReadUInt16();
                    if (dataSize == 4) value = reader.ReadUInt32();
                    if (dataSize == 8) value = reader.ReadUInt64();
                    count = reader.ReadUInt16();

                    for (int i = 0; i < count; ++i)
                    {
                        setter(voxelWrap, chunk, j++, value);
                    }
                }
            }
            catch
            {
                return;
            }
        }
        public static ulong GetVoxelValue(VoxelWrap vox, VoxelChunk chunk, int index3d)
        {
            chunk.GetVoxel(index3d, vox);
            return vox != null ? (ulong)vox.Value : 0;
        }
        public static void SetVoxelValue(VoxelWrap vox, VoxelChunk chunk, int index3d, ulong data)
        {
            chunk.GetVoxel(index3d, vox);
            if (vox != null)
            {
                // Only the low 16 bits of data are stored.
                vox.Value = (ushort)data;
            }    
        }
        public static ulong GetVoxelRotation(VoxelWrap vox, VoxelChunk chunk, int index3d)
        {
            chunk.GetVoxel(index3d, vox);
            return vox != null ? (ulong)vox.Rotation : 0;
        }
        public static void SetVoxelRotation(VoxelWrap vox, VoxelChunk chunk, int index3d, ulong data)
        {
            chunk.GetVoxel(index3d, vox);
            if (vox != null)
            {
                // Only the low 8 bits of data are stored.
                vox.Rotation = (byte)data;
            }
        }
        public static ulong GetVoxelColor(VoxelWrap vox, VoxelChunk chunk, int index3d)
        {
            chunk.GetVoxel(index3d, vox);
            if (vox != null)
            {
                // Packs the channels with r in the highest byte. Example: r 0x12, g 0x34, b 0x56,
                // a 0x78 give 0x12345678.
                return (ulong)(vox.r << 24 | vox.g << 16 | vox.b << 8 | vox.a);
            }
            return 0;

        }
        /// <summary>
        /// Unpacks in the same byte order that GetVoxelColor packs, so a round trip restores r, g,
        /// b and a.
        /// </summary>
        public static void SetVoxelColor(VoxelWrap vox, VoxelChunk chunk, int index3d, ulong data)
        {
            chunk.GetVoxel(index3d, vox);
            vox.r = (byte)((data >> 24) & 0xff);
            vox.g = (byte)((data >> 16) & 0xff);
            vox.b = (byte)((data >> 8) & 0xff);
            vox.a = (byte)((data >> 0) & 0xff);

        }

    }
}
