/*
 * Loads a chunk's voxels from the map file's byte buffer. CollectData takes a reader holder from a
 * static pool, Perform initialises and fills the chunk and then applies its dif overrides, and
 * ReleaseData returns the holder. FullProcess runs the same steps in order on the calling thread.
 */
using System.IO;
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.MapFile;

namespace TelnoFen.VoxelEngine
{
    public class LoadChunkTask : VoxelChunkTask
    {
        private VoxelMapFile mapFile_;
        private BinaryReaderHolder holder_;

        /// <summary>
        /// Shared by every LoadChunkTask, so a holder and its reader pass from one task to the
        /// next.
        /// </summary>
        private static BinaryReaderPool pool = new BinaryReaderPool();

        public override int ReadyState => VoxelChunkState.ReadyToLoad;

        private class BinaryReaderHolder
        {
            public BinaryReader reader;
        }

        private class BinaryReaderPool : ThreadObjectPool<BinaryReaderHolder>
        {

        }

        public override bool CollectData()
        {
            mapFile_ = voxelManager_.Settings.mapFile;

            holder_ = pool.Get();
            // Without a holder, CollectData returns false and the task is not started.
            if (holder_ == null)
            {
                return false;
            }

            // The reader over mapFile.Data is made the first time a holder is used and kept on it
            // afterwards.
            if (holder_.reader == null)
            {
                holder_.reader = new BinaryReader(new MemoryStream(mapFile_.Data));
            }

            return true;
        }

        protected override void Perform()
        {
            Chunk.UpdateState(VoxelChunkState.Loading);
            Chunk.Init(false);

            if (!dummyMode)
            {
                mapFile_.LoadChunk(holder_.reader, Chunk);

                // Check for voxels, not saved into .map file at the stage of level preparing
                if (Chunk.dif != null)
                {
                    // Each non-null dif entry overwrites the loaded voxel at index i with its
                    // value and rotation.
                    for(int i=0; i< Chunk.dif.Length; i++)
                    {
                        var current = Chunk.dif[i];
                        if (current != null)
                        {
                            Chunk.SetVoxel(i, current.value, false, false, current.rotation);
                        }
                    }
                }
            }

            // Loaded is set in dummy mode as well, so later tasks still see the state advance.
            Chunk.UpdateState(VoxelChunkState.Loaded);
        }

        public override void ReleaseData()
        {
            pool.Release(holder_);
        }

        // Synchronous call of task
        internal void FullProcess(VoxelChunk chunk)
        {
            Assign(chunk);
            CollectData();
            Start();
            ReleaseData();
        }
    }
}
