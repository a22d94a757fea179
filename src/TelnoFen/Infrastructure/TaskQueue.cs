/*
 * One line of work run in order on the main thread: actions run and are done at once, an ITask
 * is started and holds the line until it raises Completed (or, for a ProgressableTask, Error).
 * QueueManager processes the queue on each Update. With allowSync the queue runs as far as it can
 * in one go, and a task completing on the main thread lets the next one start at once; without
 * it, at most one item starts per frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TelnoFen.Infrastructure
{
	public class TaskQueue
	{
		public bool allowSync = true;

		/// <summary>
		/// Raised with the Action or ITask when it is queued and when it is done.
		/// </summary>
		public event Action<object> TaskAdded;
		public event Action<object> TaskFinished;

		readonly Queue<object> items_ = new Queue<object>();
		readonly object lock_ = new object();
		readonly int mainThreadId_;
		ITask current_;

		public TaskQueue()
		{
			mainThreadId_ = Thread.CurrentThread.ManagedThreadId;
		}

		public bool IsIdle
		{
			get
			{
				lock (lock_)
					return current_ == null && items_.Count == 0;
			}
		}

		internal void Add(object item)
		{
			lock (lock_)
				items_.Enqueue(item);
			if (TaskAdded != null)
				TaskAdded(item);
		}

		internal void Process()
		{
			while (true)
			{
				object item;
				lock (lock_)
				{
					if (current_ != null || items_.Count == 0)
						return;
					item = items_.Dequeue();
					current_ = item as ITask;
				}

				var task = item as ITask;
				if (task == null)
				{
					try
					{
						((Action)item)();
					}
					catch (Exception e)
					{
						Log.Exception(e);
					}
					Finished(item);
				}
				else
				{
					task.Completed += HandleTaskCompleted;
					var progressable = task as ProgressableTask;
					if (progressable != null)
						progressable.Error += HandleTaskError;
					try
					{
						task.Start();
					}
					catch (Exception e)
					{
						Log.Exception(e);
						Finish(task);
					}
				}

				if (!allowSync)
					return;
			}
		}

		void HandleTaskCompleted(object sender, EventArgs e)
		{
			Finish((ITask)sender);
		}

		void HandleTaskError(object sender, ErrorEventArguments e)
		{
			Finish((ITask)sender);
		}

		void Finish(ITask task)
		{
			lock (lock_)
			{
				if (current_ != task)
					return;
				current_ = null;
			}
			task.Completed -= HandleTaskCompleted;
			var progressable = task as ProgressableTask;
			if (progressable != null)
				progressable.Error -= HandleTaskError;
			Finished(task);

			if (allowSync && Thread.CurrentThread.ManagedThreadId == mainThreadId_)
				Process();
		}

		void Finished(object item)
		{
			if (TaskFinished != null)
				TaskFinished(item);
		}
	}
}
