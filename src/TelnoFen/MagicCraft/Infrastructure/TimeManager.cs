/*
 * Tracks server time. SetStartTime stores a server timestamp together with the local unscaled
 * clock, and CurrentTimestamp adds the whole seconds elapsed since then. SetEndTime stores a
 * separate end timestamp and raises OnEndTimeReceived.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft.Infrastructure
{
    public class TimeManager : Singleton
    {
        private int timeOffset_;

        public event EventHandler<EventArgs> OnEndTimeReceived;

        public int StartTimestamp { get; private set; }
        public int EndTimestamp { get; private set; }

        /// <summary>
        /// Both clocks are truncated to whole seconds. Example: start 1000 set at unscaled 5.4s
        /// gives offset 5, and at 12.7s this returns 1000 - 5 + 12 = 1007.
        /// </summary>
        public int CurrentTimestamp { get { return StartTimestamp - timeOffset_ + (int)Time.unscaledTime; } }

        public void SetStartTime(int timestamp) {
            StartTimestamp = timestamp;
            timeOffset_ = (int)Time.unscaledTime;
        }

        public void SetEndTime(int timestamp) {
            EndTimestamp = timestamp;
            if (OnEndTimeReceived != null)
                OnEndTimeReceived(this, new EventArgs());
        }
    }
}
