/*
 * Registry of every pool, so the free objects of all of them can be dropped at once (between
 * levels and after the initial load).
 */
using System.Collections.Generic;

namespace TelnoFen.VoxelEngine
{
	public static class ObjectPool
	{
		private static readonly List<IClearablePool> pools_ = new List<IClearablePool>();

		internal static void Register(IClearablePool pool)
		{
			lock (pools_)
			{
				pools_.Add(pool);
			}
		}

		public static void ClearAll()
		{
			lock (pools_)
			{
				for (int i = 0; i < pools_.Count; i++)
				{
					pools_[i].Clear();
				}
			}
		}
	}
}
