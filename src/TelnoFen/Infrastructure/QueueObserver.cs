/*
 * Follows the work queued on some task queues and reports it as one weighted progress. Tasks are
 * recorded while a queue is added (between AddQueue and RemoveQueue); Start begins reporting,
 * and Completed is raised once every recorded task is done. A ProgressableTask counts with its
 * Weight and its own progress, any other task or action with weight 1 when done.
 */
using System;
using System.Collections.Generic;

namespace TelnoFen.Infrastructure
{
	public class QueueObserver
	{
		public event EventHandler<ProgressEventArguments> Progressed;
		public event EventHandler<EventArgs> Completed;

		readonly List<object> tasks_ = new List<object>();
		readonly HashSet<object> finished_ = new HashSet<object>();
		readonly List<TaskQueue> queues_ = new List<TaskQueue>();
		bool started_;
		bool completed_;

		public float Progress
		{
			get
			{
				float total = 0, done = 0;
				foreach (var task in tasks_)
				{
					var progressable = task as ProgressableTask;
					float weight = progressable != null ? progressable.Weight : 1;
					total += weight;
					if (finished_.Contains(task))
						done += weight;
					else if (progressable != null)
						done += weight * Math.Min(1, Math.Max(0, progressable.Progress));
				}
				return total > 0 ? done / total : 1;
			}
		}

		public void AddQueue(TaskQueue queue)
		{
			queue.TaskAdded += HandleTaskAdded;
			queue.TaskFinished += HandleTaskFinished;
			queues_.Add(queue);
		}

		/// <summary>
		/// Stops recording new tasks of the queue; the ones recorded are still followed.
		/// </summary>
		public void RemoveQueue(TaskQueue queue)
		{
			queue.TaskAdded -= HandleTaskAdded;
		}

		public void Start()
		{
			started_ = true;
			Report();
		}

		void HandleTaskAdded(object task)
		{
			tasks_.Add(task);
			var progressable = task as ProgressableTask;
			if (progressable != null)
				progressable.Progressed += HandleTaskProgressed;
		}

		void HandleTaskProgressed(object sender, ProgressEventArguments e)
		{
			Report();
		}

		void HandleTaskFinished(object task)
		{
			if (!tasks_.Contains(task))
				return;
			finished_.Add(task);
			var progressable = task as ProgressableTask;
			if (progressable != null)
				progressable.Progressed -= HandleTaskProgressed;
			Report();
		}

		void Report()
		{
			if (!started_ || completed_)
				return;

			if (Progressed != null)
				Progressed(this, new ProgressEventArguments(Progress));

			if (finished_.Count == tasks_.Count)
			{
				completed_ = true;
				foreach (var queue in queues_)
				{
					queue.TaskAdded -= HandleTaskAdded;
					queue.TaskFinished -= HandleTaskFinished;
				}
				if (Completed != null)
					Completed(this, EventArgs.Empty);
			}
		}
	}
}
