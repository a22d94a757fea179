/*
 * Runs on a chunk that has reached ReadyToApplyLogic. It steps the chunk through the logic and
 * light-finding states, calls FindLight on a non-empty chunk outside dummy mode, and ends at
 * LightFound. CollectData lets it start only once every existing chunk in the same column is
 * Loaded.
 */
using TelnoFen.Infrastructure;
using TelnoFen.VoxelEngine.Lighting;

namespace TelnoFen.VoxelEngine
{
    public class FindLightTask : LightTask
    {
        public override int ReadyState => VoxelChunkState.ReadyToApplyLogic;

        protected override void Perform()
        {
            // The two logic states are passed straight through with no logic step between them.
            Chunk.UpdateState(VoxelChunkState.ApplyingLogic);
            Chunk.UpdateState(VoxelChunkState.LogicApplied);
            Chunk.UpdateState(VoxelChunkState.ReadyToFindLight);
            Chunk.UpdateState(VoxelChunkState.FindingLight);

            if (!dummyMode && !Chunk.Empty)
            {
                var chunk = (VoxelChunkLit)Chunk;
                chunk.FindLight();
            }

            Chunk.UpdateState(VoxelChunkState.LightFound);
        }

        public override bool CollectData()
        {
            return CheckNeighbours(VoxelChunkState.Loaded, false, true);
        }
    }
}
