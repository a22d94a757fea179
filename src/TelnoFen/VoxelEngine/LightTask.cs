/*
 * Base class for light tasks. CheckNeighbours holds a task back until nearby chunks reach a given
 * state.
 */
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.Lighting;

namespace TelnoFen.VoxelEngine
{
    public abstract class LightTask : VoxelChunkTask
    {
        /// <summary>
        /// When false, CheckNeighbours passes without looking at any chunk.
        /// </summary>
        public bool checkNeighbours;

        public LightTask()
        {
            checkNeighbours = true;
        }

        /// <summary>
        /// Returns false as soon as an existing chunk in the checked set has a state numerically
        /// below neighbourState; positions with no chunk are skipped. The comparison relies on the
        /// order of the VoxelChunkState values.
        /// </summary>
        protected bool CheckNeighbours(int neighbourState, bool checkAround, bool checkVertical)
        {
            if (!checkNeighbours)
                return true;

            // Check vertical neighbours
            if (checkVertical)
            {
                // Every y from 0 to LevelSizeY-1 at this chunk's x and z, the chunk itself
                // included.
                for (var vertical = 0; vertical < voxelManager_.Settings.LevelSizeY; vertical++)
                {
                    var index = new VoxelKey(Chunk.ChunkKey.x, vertical, Chunk.ChunkKey.z);
                    var nChunk = voxelManager_.map.Get(index.x, index.y, index.z);
                    if (nChunk == null)
                        continue;

                    if (nChunk.State < neighbourState)
                        return false;
                }
            }

            // Check around
            if (checkAround)
            {
                // Each offset in VoxelKey.Neighbours is added to this chunk's key.
                for (var around = 0; around < VoxelKey.Neighbours.Length; around++)
                {
                    var index = Chunk.ChunkKey + VoxelKey.Neighbours[around];
                    var nChunk = voxelManager_.map.Get(index.x, index.y, index.z);
                    if (nChunk == null)
                        continue;

                    if (nChunk.State < neighbourState)
                        return false;
                }
            }

            return true;
        }
    }
}
