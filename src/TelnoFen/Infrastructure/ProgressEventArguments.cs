/*
 * Carries a progress value from 0 to 1 to event handlers as EventArgs.
 */
using System;

namespace TelnoFen.Infrastructure
{
	public class ProgressEventArguments : EventArgs
	{
		public ProgressEventArguments(float progress)
		{
			Progress = progress;
		}

		public float Progress { get; private set; }
	}
}
