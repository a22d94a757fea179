/*
 * A task that reports its progress (0 to 1) while it runs. Weight is its share of a preloader's
 * bar. CompleteWithError ends the task with an Error event instead of Completed.
 */
using System;

namespace TelnoFen.Infrastructure
{
	public abstract class ProgressableTask : AsyncTask, IProgressable
	{
		public event EventHandler<ProgressEventArguments> Progressed;

		public event EventHandler<ErrorEventArguments> Error;

		public float Progress { get; private set; }

		public virtual float Weight
		{
			get { return 1; }
		}

		protected void ReportProgress(float progress)
		{
			Progress = progress;
			if (Progressed != null)
				Progressed(this, new ProgressEventArguments(progress));
		}

		protected void CompleteWithError(string message, int code)
		{
			Log.Error("{0} failed: {1} ({2})", GetType().Name, message, code);
			if (Error != null)
				Error(this, new ErrorEventArguments(message, code));
		}
	}
}
