/*
 * A pool whose free objects ObjectPool.ClearAll can drop.
 */
namespace TelnoFen.VoxelEngine
{
	public interface IClearablePool
	{
		void Clear();
	}
}
