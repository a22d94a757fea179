/*
 * Carries one flag to event handlers as EventArgs.
 */
using System;

namespace TelnoFen.Infrastructure
{
	public class BoolEventArguments : EventArgs
	{
		public BoolEventArguments(bool value)
		{
			Value = value;
		}

		public bool Value { get; private set; }
	}
}
