/*
 * A task that finishes when it says so: Start begins the work, and the task calls Complete once,
 * possibly frames later, which raises Completed.
 */
using System;

namespace TelnoFen.Infrastructure
{
	public abstract class AsyncTask : ITask
	{
		public event EventHandler<EventArgs> Completed;

		public abstract void Start();

		protected void Complete()
		{
			if (Completed != null)
				Completed(this, EventArgs.Empty);
		}
	}
}
