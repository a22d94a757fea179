/*
 * Carries an error message and its numeric code (an ErrorCode value, a server code, or -1) to
 * event handlers as EventArgs.
 */
using System;

namespace TelnoFen.Infrastructure
{
	public class ErrorEventArguments : EventArgs
	{
		public ErrorEventArguments(string message, int errorCode)
		{
			Message = message;
			ErrorCode = errorCode;
		}

		public string Message { get; private set; }

		public int ErrorCode { get; private set; }
	}
}
