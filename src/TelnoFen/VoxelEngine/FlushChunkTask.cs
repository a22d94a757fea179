/*
 * Flushes the mesh of a chunk at ReadyToFlushMesh. ReleaseData frees the chunk's renderer and
 * marks it Rendered, even in dummy mode.
 */
using TelnoFen.Infrastructure;

namespace TelnoFen.VoxelEngine
{
    public class FlushChunkTask : VoxelChunkTask
    {
        public override int ReadyState => VoxelChunkState.ReadyToFlushMesh;

        protected override void Perform()
        {
            if (!dummyMode)
            {
                voxelManager_.Renderer.Flush(Chunk);
            }
        }

        public override bool CollectData()
        {
            base.CollectData();

            // The task may run only when the renderer already holds one for this chunk.
            return voxelManager_.Renderer.HasRenderer(Chunk);
        }


        public override void ReleaseData()
        {
            base.ReleaseData();
            voxelManager_.Renderer.Release(Chunk);
            Chunk.UpdateState(VoxelChunkState.Rendered);
        }
    }
}
