/*
 * Queues voxel chunks that are waiting for one processing stage and runs them as pooled tasks,
 * either on a reserved worker thread or inline. A chunk enters only while it is in the queue's
 * current state, and it is then moved to QueueChunkState. When its task completes, the chunk can
 * pass to the next queue in the chain, which is started in turn. SetUp must run before any other
 * member, because it creates the list that also serves as the Monitor lock for all queue access.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public abstract class VoxelEnviromentTaskQueue
	{
		#region Fields
		protected ThreadManager threadManager_;
		/// <summary>
		/// The state a chunk must be in for TryAdd to accept it.
		/// </summary>
		private int currentChunkState;
		/// <summary>
		/// Tasks started and not yet completed; it is changed with Interlocked because completion
		/// can run on a worker thread.
		/// </summary>
		private int currentLocalTaskCount_;
		private bool needToBeVisible_;
		private VoxelEnviromentTaskQueue nextQueue_;
		private List<VoxelQueueItem> queue_;
		public bool allowAutoAdd;
		public bool allowAutoStart;
		public bool allowBackground;
		public int maxLocalTaskCount;
		public bool enabled;
		#endregion

		#region Constructor
		public VoxelEnviromentTaskQueue()
		{
			enabled = true;
			SingletonManager.Get(out threadManager_);
			maxLocalTaskCount = 1;
			allowAutoStart = true;
			allowAutoAdd = true;
			allowBackground = true;
		}
		#endregion

		#region Properties

		public int Count
		{
			get { return queue_.Count; }
		}

		public int QueueChunkState { get; private set; }

		#endregion

		#region Methods
		protected abstract VoxelChunkTask GetTask(VoxelChunk chunk);
		protected abstract void ReleaseTask(VoxelChunkTask task);

		/// <summary>
		/// Stops new work: maxLocalTaskCount 0 blocks TryStart, auto-start is turned off, the chain
		/// is cut and pending items are dropped.
		/// </summary>
		public void Dispose()
		{
			maxLocalTaskCount = 0;
			allowAutoStart = false;
			allowAutoAdd = false;
			nextQueue_ = null;
			queue_.Clear();
		}

		public void SetUp(int checkCurrent, int checkNext, bool needToBeVisible,VoxelEnviromentTaskQueue nextQueue = null)
		{
			queue_ = new List<VoxelQueueItem>();
			currentChunkState = checkCurrent;
			QueueChunkState = checkNext;
			needToBeVisible_ = needToBeVisible;
			nextQueue_ = nextQueue;
		}

		public void Sort()
		{
			try
			{
				System.Threading.Monitor.Enter(queue_);
				if (queue_.Count > 1)
				{
					queue_.Sort(SortByDistance);
				}
			}
			catch (Exception e)
			{
				if (e.InnerException != null)
				{
					Log.Exception(e.InnerException);
				}
				Log.Exception(e);
			}
			finally
			{
				System.Threading.Monitor.Exit(queue_);
			}
		}

		/// <summary>
		/// Accepts a chunk only if it is non-null, visible when visibility is required, not already
		/// queued and in currentChunkState. The chunk is then moved to QueueChunkState unless that
		/// is Unset. Returns false otherwise, or on an exception.
		/// </summary>
		public bool TryAdd(VoxelChunk chunk, bool tryPassToNextQueue = false, bool background = true)
		{
			var result = false;
			try
			{
				System.Threading.Monitor.Enter(queue_);
				if (chunk != null)
				{
					if (!needToBeVisible_ || chunk.visible)
					{
						var item = new VoxelQueueItem { tryPassToNextQueue = tryPassToNextQueue, background = background, chunk = chunk };
						if (!queue_.Contains(item))
						{
							if (chunk.Is(currentChunkState, false))
							{
								if (QueueChunkState != ChunkState.Unset)
								{
									chunk.UpdateState(QueueChunkState);
								}
								queue_.Add(item);
								result = true;
							}
						}
					}
				}
				return result;
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
			finally
			{
				System.Threading.Monitor.Exit(queue_);
			}
			return result;
		}

		/// <summary>
		/// Starts the item at index (0 is the nearest after Sort) if fewer than maxLocalTaskCount
		/// tasks are running and the chunk is still in QueueChunkState. A background item must
		/// reserve a thread first, and the task's CollectData must succeed. On any refusal, the
		/// thread and task go back to their pools and the item stays queued.
		/// </summary>
		public void TryStart(int index = 0)
		{
			if (!enabled)
			{
				return;
			}
			VoxelChunkTask task = null;
			try
			{
				// Without background work the outer lock is skipped, though GetClosest still locks
				// briefly. Monitor is re-entrant, so that inner Enter also works while this lock
				// is held.
				if (allowBackground)
				{
					System.Threading.Monitor.Enter(queue_);
				}
				if (currentLocalTaskCount_ < maxLocalTaskCount)
				{
					var item = GetClosest(index);
					var chunk = item.chunk;
					if (chunk != null)
					{
						if (QueueChunkState == ChunkState.Unset || chunk.Is(QueueChunkState, false))
						{
							task = GetTask(chunk);
							var background = item.background && allowBackground;
							if (!background || threadManager_.TryReserve(out task.threadHolder, true))
							{
								if (task.CollectData())
								{
									Start(item, task);
								}
								else
								{
									ReleaseThread(task);
									ReleaseTask(task);
								}
							}
							else
							{
								ReleaseTask(task);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
				if (task != null)
				{
					ReleaseThread(task);
					ReleaseTask(task);
				}
			}
			finally
			{
				if (allowBackground)
					System.Threading.Monitor.Exit(queue_);
			}
		}

		/// <summary>
		/// Returns an empty item when index is beyond the end; TryStart recognises it by its null
		/// chunk.
		/// </summary>
		internal VoxelQueueItem GetClosest(int index)
		{
			try
			{
				System.Threading.Monitor.Enter(queue_);
				if (queue_.Count > index)
				{
					return queue_[index];
				}
				else
				{
					return new VoxelQueueItem();
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
				return new VoxelQueueItem();
			}
			finally
			{
				System.Threading.Monitor.Exit(queue_);
			}
		}

		internal bool Remove(VoxelChunk chunk)
		{
			try
			{
				System.Threading.Monitor.Enter(queue_);
				// Matching goes through VoxelQueueItem equality, with tryPassToNextQueue false and
				// background left at its default.
				var item = new VoxelQueueItem { tryPassToNextQueue = false, chunk = chunk };
				if (queue_.Contains(item))
				{
					queue_.Remove(item);
					return true;
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
			finally
			{
				System.Threading.Monitor.Exit(queue_);
			}
			return false;
		}

		/// <summary>
		/// Runs when a task finishes. It frees the task's thread and data and offers the chunk to
		/// the next queue with the same flags. That queue is started if it runs in the same
		/// background mode and profilerMode is off. Then the running count is lowered, the task is
		/// pooled and the next item here is started if allowed; lowering the count before TryStart
		/// lets that call see the freed slot.
		/// </summary>
		protected void HandleTaskCompleted(object sender, EventArgs e)
		{
			try
			{
				var task = (VoxelChunkTask)sender;
				ReleaseThread(task);

				var chunk = task.Chunk;
				task.ReleaseData();
				task.Chunk = null;
				if (nextQueue_ != null && task.tryPassToNextQueue && nextQueue_.TryAdd(chunk, task.tryPassToNextQueue, task.background) && !ThreadManager.profilerMode)
				{
					if (nextQueue_.allowBackground == allowBackground)
						nextQueue_.TryStart();
				}
				System.Threading.Interlocked.Decrement(ref currentLocalTaskCount_);
				ReleaseTask(task);
				if (allowAutoStart)
				{
					TryStart();
				}
			}
			catch (Exception err)
			{
				Log.Exception(err);
			}
		}
		#endregion

		#region Private methods

		private void ReleaseThread(VoxelChunkTask task)
		{
			if (task.threadHolder != null)
			{
				threadManager_.Release(task.threadHolder);
				task.threadHolder = null;
			}
		}

		/// <summary>
		/// Ascending distance puts the nearest chunk at index 0; any exception, such as a missing
		/// chunk, counts as equal.
		/// </summary>
		private int SortByDistance(VoxelQueueItem a, VoxelQueueItem b)
		{
			try
			{
				return a.chunk.distance.CompareTo(b.chunk.distance);
			}
			catch
			{
				return 0;
			}
		}
		#endregion

		private void Start(VoxelQueueItem item, VoxelChunkTask task)
		{
			queue_.Remove(item);
			// virgin guards the Completed subscription, so a pooled task that is reused many times
			// has only one handler.
			if (task.virgin)
			{
				task.Completed += HandleTaskCompleted;
				task.virgin = false;
			}
			task.tryPassToNextQueue = item.tryPassToNextQueue;
			task.background = item.background;
			System.Threading.Interlocked.Increment(ref currentLocalTaskCount_);

			if (item.background && allowBackground)
			{
				threadManager_.Start(task.threadHolder, task.Start, true, string.Format("{0} {1}", task.GetType().Name, task.Chunk.ToString()));
			}
			else
			{
				// Inline runs need no worker, so any reserved thread is returned before the task
				// runs on the caller's thread.
				ReleaseThread(task);
				task.Start();
			}
		}
	}
}
