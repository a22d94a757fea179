/*
 * Carries which engine event fired, with a mutable flag for events that deliver a boolean such as
 * focus or pause.
 */
using System;
namespace TelnoFen.Infrastructure
{
    public class UnityEventArgs : EventArgs
    {
        public UnityEventType Type { get; private set; }
        public bool value = false;

        public UnityEventArgs(UnityEventType type)
        {
            this.Type = type;
        }
    }
}
