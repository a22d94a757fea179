/*
 * A reserved worker slot of ThreadManager. It is a handle only; in profiler mode it keeps the
 * main-thread runner that stands in for the worker.
 */
namespace TelnoFen.VoxelEngine
{
	public class ThreadHolder
	{
		internal bool reserved;
		internal ThreadProfiler profiler;
	}
}
