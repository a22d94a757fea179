using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.Lighting;

namespace TelnoFen.VoxelEngine
{
    public class FindLightTask : LightTask
    {
        /// <summary>
        /// Starts once the chunk reaches 16, after the FindLightTask is taken it moves through 32
        /// to 512, and 512 is the state SpreadLightTask waits for.
        /// </summary>
        public override int ReadyState => 16;

        protected override void Perform()
        {
            Chunk.UpdateState(32);
            Chunk.UpdateState(64);
            Chunk.UpdateState(128);
            Chunk.UpdateState(256);

            if (!dummyMode && !Chunk.Empty)
            {
                var chunk = (VoxelChunkLit)Chunk;
                chunk.FindLight();
            }

            Chunk.UpdateState(512);
        }

        public override bool CollectData()
        {
            // All chunks in this chunk's column need state 8 or more, meaning loaded, before light
            // is found.
            return CheckNeighbours(8, false, true);
        }
    }
}
