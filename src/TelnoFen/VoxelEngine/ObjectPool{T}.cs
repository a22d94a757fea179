/*
 * A main-thread pool: Get hands out a free object or a new one, Release takes it back.
 */
using System.Collections.Generic;

namespace TelnoFen.VoxelEngine
{
	public class ObjectPool<T> : IClearablePool where T : new()
	{
		private readonly Stack<T> free_ = new Stack<T>();

		public ObjectPool()
		{
			ObjectPool.Register(this);
		}

		public T Get()
		{
			return free_.Count > 0 ? free_.Pop() : new T();
		}

		public void Release(T item)
		{
			free_.Push(item);
		}

		public void Clear()
		{
			free_.Clear();
		}
	}
}
