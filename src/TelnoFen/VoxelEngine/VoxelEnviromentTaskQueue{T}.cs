/*
 * Supplies the base queue's tasks from a per-queue pool of T, assigning each task the chunk it
 * will process and returning it to the pool after use.
 */
namespace TelnoFen.VoxelEngine
{
	public class VoxelEnviromentTaskQueue<T> : VoxelEnviromentTaskQueue where T : VoxelChunkTask, new()
	{
		private ThreadObjectPool<T> pool_;

		public VoxelEnviromentTaskQueue()
		{
			pool_ = new ThreadObjectPool<T>();
		}

		protected override VoxelChunkTask GetTask(VoxelChunk chunk)
		{
			var task = pool_.Get();
			task.Assign(chunk);
			return task;
		}

		protected override void ReleaseTask(VoxelChunkTask task)
		{
			pool_.Release((T)task);
		}

	}
}
