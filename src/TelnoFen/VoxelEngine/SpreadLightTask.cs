using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.Lighting;

namespace TelnoFen.VoxelEngine
{
    public class SpreadLightTask : LightTask
    {
        /// <summary>
        /// Comes from LightCalculationPool in CollectData and is returned to it in ReleaseData.
        /// </summary>
        private LightWorker worker_;

        public override int ReadyState => 1024;

        protected override void Perform()
        {
            Chunk.UpdateState(2048);

            if (!dummyMode && !Chunk.Empty)
            {
                var chunk = (VoxelChunkLit)Chunk;
                chunk.SpreadLight(worker_);
            }

            Chunk.UpdateState(4096);
        }

        public override void ReleaseData()
        {
            voxelManager_.LightCalculationPool.Release(worker_);
        }

        public override bool CollectData()
        {
            // Needs light found, state 512, in the column and in the neighbours around, since
            // light spreads across chunk borders.
            if (CheckNeighbours(512, true, true))
            {
                worker_ = voxelManager_.LightCalculationPool.Get();

                return true;
            }

            return false;
        }
    }
}
