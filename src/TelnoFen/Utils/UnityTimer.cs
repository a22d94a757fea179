/*
 * A timer counted on the current state's UnityEvent Update in unscaled time. Completeted fires
 * when the interval has passed; a repeating timer then starts over, another one stops.
 */
using System;
using TelnoFen.Infrastructure;
using UnityEngine;

namespace TelnoFen.Utils
{
	public class UnityTimer
	{
		public bool repeat;

		public event Action Completeted;

		readonly float interval_;
		float endTime_;
		UnityEvent unityEvent_;

		public UnityTimer(float seconds, bool autoStart = false)
		{
			interval_ = seconds;
			if (autoStart)
				Start();
		}

		/// <summary>
		/// Starts, or restarts, counting the interval from now.
		/// </summary>
		public void Start()
		{
			endTime_ = Time.unscaledTime + interval_;
			if (unityEvent_ == null)
			{
				SingletonManager.Get(out unityEvent_);
				unityEvent_.Subscribe(UnityEventType.Update, Update);
			}
		}

		public void Stop()
		{
			if (unityEvent_ != null)
			{
				unityEvent_.Unsubscribe(UnityEventType.Update, Update);
				unityEvent_ = null;
			}
		}

		void Update()
		{
			if (Time.unscaledTime < endTime_)
				return;

			if (repeat)
				endTime_ += interval_;
			else
				Stop();

			if (Completeted != null)
				Completeted();
		}
	}
}
