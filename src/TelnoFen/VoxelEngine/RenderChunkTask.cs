/*
 * Builds the mesh of a chunk at ReadyToRender, marking it Rendering and then ReadyToFlushMesh.
 * CollectData lets it run only when the renderer accepts a renderer for the chunk.
 */
using TelnoFen.Infrastructure;

namespace TelnoFen.VoxelEngine
{
    public class RenderChunkTask : VoxelChunkTask
    {
        public override int ReadyState => VoxelChunkState.ReadyToRender;

        protected override void Perform()
        {
            Chunk.UpdateState(VoxelChunkState.Rendering);

            if (!dummyMode)
            {
                voxelManager_.Renderer.Render(Chunk);
            }

            Chunk.UpdateState(VoxelChunkState.ReadyToFlushMesh);
        }

        public override bool CollectData()
        {
            base.CollectData();
            return voxelManager_.Renderer.TryAddRenderer(Chunk);
        }
    }
}
