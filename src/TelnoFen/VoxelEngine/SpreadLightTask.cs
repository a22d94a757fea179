/*
 * Spreads light in a non-empty chunk once its column and surrounding chunks have reached
 * LightFound. It uses a LightWorker taken from the manager's pool in CollectData and returned in
 * ReleaseData.
 */
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.Lighting;

namespace TelnoFen.VoxelEngine
{
    public class SpreadLightTask : LightTask
    {
        private LightWorker worker_;

        public override int ReadyState => VoxelChunkState.ReadyToSpreadLight;

        protected override void Perform()
        {
            Chunk.UpdateState(VoxelChunkState.SpreadingLight);

            if (!dummyMode && !Chunk.Empty)
            {
                var chunk = (VoxelChunkLit)Chunk;
                chunk.SpreadLight(worker_);
            }

            Chunk.UpdateState(VoxelChunkState.LightSpread);
        }

        public override void ReleaseData()
        {
            // Callers run ReleaseData after Start, which catches errors, so the worker goes back
            // to the pool even when spreading fails.
            voxelManager_.LightCalculationPool.Release(worker_);
        }

        public override bool CollectData()
        {
            if (CheckNeighbours(VoxelChunkState.LightFound, true, true))
            {
                worker_ = voxelManager_.LightCalculationPool.Get();

                return true;
            }

            return false;
        }
    }
}
