/*
 * Hands out a bounded number of worker slots and runs work on background threads. A slot is
 * reserved first (TryReserve), then work is started on it; the slot stays reserved until it is
 * released, which the work itself may do. In profiler mode the work runs on the main thread.
 */
using System;
using System.Threading;
using TelnoFen.Utils;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class ThreadManager : Singleton
	{
		public static bool profilerMode;

		/// <summary>
		/// Who keeps the manager busy (the runtime while it updates the chunk status).
		/// </summary>
		public VoteCounter inProgressBy = new VoteCounter();

		private int reservedCount_;

		/// <summary>
		/// Slots the initial load may take at once.
		/// </summary>
		public int TotalCount { get; private set; }

		/// <summary>
		/// Slots for streaming, leaving a core to the main thread.
		/// </summary>
		public int SafeCount { get; private set; }

		public ThreadManager()
		{
			TotalCount = Math.Max(2, Environment.ProcessorCount);
			SafeCount = Math.Max(1, TotalCount - 1);
		}

		/// <summary>
		/// safe limits the reservations to SafeCount, otherwise to TotalCount.
		/// </summary>
		public bool TryReserve(out ThreadHolder holder, bool safe)
		{
			lock (this)
			{
				if (reservedCount_ < (safe ? SafeCount : TotalCount))
				{
					reservedCount_++;
					holder = new ThreadHolder { reserved = true };
					return true;
				}
			}
			holder = null;
			return false;
		}

		public void Start(ThreadHolder holder, Action work, bool background, string name)
		{
			if (profilerMode)
			{
				if (holder.profiler == null)
				{
					holder.profiler = new GameObject(name).AddComponent<ThreadProfiler>();
				}
				holder.profiler.debugName = name;
				holder.profiler.action = work;
				return;
			}
			var thread = new Thread(() =>
			{
				try
				{
					work();
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}
			});
			thread.IsBackground = true;
			thread.Name = name;
			thread.Priority = background ? System.Threading.ThreadPriority.BelowNormal : System.Threading.ThreadPriority.Normal;
			thread.Start();
		}

		public void Release(ThreadHolder holder)
		{
			lock (this)
			{
				if (holder != null && holder.reserved && reservedCount_ > 0)
				{
					holder.reserved = false;
					reservedCount_--;
				}
			}
		}

		public void ReleaseAll()
		{
			lock (this)
			{
				reservedCount_ = 0;
			}
		}
	}
}
