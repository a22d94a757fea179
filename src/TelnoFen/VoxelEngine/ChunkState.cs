/*
 * Older names of VoxelChunkState values that a few callers still use. Unset (0) means "no state".
 */
namespace TelnoFen.VoxelEngine
{
	public static class ChunkState
	{
		public const int Unset = 0;
		public const int RendererIsOnMainThreadRenderStage = VoxelChunkState.ReadyToRender;
		public const int RendererFilling = VoxelChunkState.Rendering;
		public const int RendererWaitForFlush = VoxelChunkState.ReadyToFlushMesh;
		public const int RendererFlush = VoxelChunkState.Rendered;
		public const int Rendered = VoxelChunkState.Rendered;
		public const int Displayed = VoxelChunkState.ReadyToUpdate;
	}
}
