/*
 * Runs the state's task queues on the main thread, each queue in its own order, on the
 * UnityEvent Update: the default queue and any queue a service adds for its own chain of work.
 * Queued work starts on the next Update at the earliest, after the phase that queued it.
 */
using System;
using System.Collections.Generic;

namespace TelnoFen.Infrastructure
{
	public class QueueManager : Singleton
	{
		readonly List<TaskQueue> queues_ = new List<TaskQueue>();
		UnityEvent unityEvent_;

		public TaskQueue DefaultQueue { get; private set; }

		public QueueManager()
		{
			DefaultQueue = AddUnityThreadQueue();
		}

		public override void Init()
		{
			SingletonManager.Get(out unityEvent_);
			unityEvent_.Subscribe(UnityEventType.Update, Update);
		}

		public override void Dispose()
		{
			if (unityEvent_ != null)
				unityEvent_.Unsubscribe(UnityEventType.Update, Update);
			queues_.Clear();
		}

		/// <summary>
		/// A new queue that runs beside the others.
		/// </summary>
		public TaskQueue AddUnityThreadQueue()
		{
			var queue = new TaskQueue();
			queues_.Add(queue);
			return queue;
		}

		public void AddTask(Action action, TaskQueue queue = null)
		{
			Enqueue(action, queue);
		}

		public void AddTask(ITask task, TaskQueue queue = null)
		{
			Enqueue(task, queue);
		}

		void Enqueue(object item, TaskQueue queue)
		{
			if (queue == null)
				queue = DefaultQueue;
			if (!queues_.Contains(queue))
				queues_.Add(queue);
			queue.Add(item);
		}

		void Update()
		{
			foreach (var queue in queues_.ToArray())
			{
				queue.Process();
				// Finished extra queues are dropped; queuing to one again brings it back.
				if (queue != DefaultQueue && queue.IsIdle)
					queues_.Remove(queue);
			}
		}
	}
}
