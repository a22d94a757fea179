/*
 * Queue entry for a chunk and its two flags. Equals matches the same chunk when tryPassToNextQueue
 * agrees or this item has it set, so a.Equals(b) can differ from b.Equals(a); background is
 * ignored.
 */
using System;

namespace TelnoFen.VoxelEngine
{
    public struct VoxelQueueItem : IEquatable<VoxelQueueItem>
    {
        public VoxelChunk chunk;
        public bool tryPassToNextQueue;
        public bool background;

        public bool Equals(VoxelQueueItem other)
        {
            if (other.chunk == chunk)
            {
                if (other.tryPassToNextQueue == tryPassToNextQueue)
                    return true;

                if (tryPassToNextQueue)
                    return true;
            }

            return false;
        }
    }
}
