/*
 * A pool that any thread may use at once: Get hands out a free object or a new one, Release
 * takes it back. Every pool registers itself so ObjectPool.ClearAll can drop the free objects.
 */
using System.Collections.Generic;

namespace TelnoFen.VoxelEngine
{
	public class ThreadObjectPool<T> : IClearablePool where T : new()
	{
		private readonly Stack<T> free_ = new Stack<T>();

		public ThreadObjectPool()
		{
			ObjectPool.Register(this);
		}

		public T Get()
		{
			lock (free_)
			{
				if (free_.Count > 0)
				{
					return free_.Pop();
				}
			}
			return new T();
		}

		public void Release(T item)
		{
			if (item == null)
			{
				return;
			}
			lock (free_)
			{
				free_.Push(item);
			}
		}

		public void Clear()
		{
			lock (free_)
			{
				free_.Clear();
			}
		}
	}
}
