/*
 * Carries one message string to event handlers as EventArgs.
 */
using System;

namespace TelnoFen.Infrastructure
{
    public class MessageEventArguments : EventArgs
    {
        public MessageEventArguments(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Set only in the constructor; null is kept as given.
        /// </summary>
        public string Message { get; private set; }
    }
}
