/*
 * A main-thread pool: Get hands out a free object or a new one, Release takes it back. It is a
 * ThreadObjectPool, whose lock costs a single thread nothing.
 */
namespace TelnoFen.VoxelEngine
{
	public class ObjectPool<T> : ThreadObjectPool<T> where T : new()
	{
	}
}
