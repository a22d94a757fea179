/*
 * The game's hub for engine callbacks: services subscribe parameterless handlers to an
 * UnityEventType, and the conductors feed the engine's messages in through HandleNullEvent and
 * HandleBoolEvent. ScreenResize is raised from Update when the screen size changes. Paused holds
 * the last ApplicationPause flag, set before its handlers run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class UnityEvent : Singleton
	{
		readonly Dictionary<UnityEventType, List<Action>> handlers_ = new Dictionary<UnityEventType, List<Action>>();
		readonly Dictionary<UnityEventType, List<Action>> onceHandlers_ = new Dictionary<UnityEventType, List<Action>>();
		int screenWidth_;
		int screenHeight_;

		public bool Paused { get; private set; }

		public override void Init()
		{
			screenWidth_ = Screen.width;
			screenHeight_ = Screen.height;
		}

		public override void Dispose()
		{
			handlers_.Clear();
			onceHandlers_.Clear();
		}

		/// <summary>
		/// A handler subscribed with once runs on the next event only.
		/// </summary>
		public void Subscribe(UnityEventType type, Action handler, bool once = false)
		{
			Get(handlers_, type).Add(handler);
			if (once)
				Get(onceHandlers_, type).Add(handler);
		}

		public void Unsubscribe(UnityEventType type, Action handler)
		{
			Get(handlers_, type).Remove(handler);
			Get(onceHandlers_, type).Remove(handler);
		}

		protected void HandleNullEvent(UnityEventType type)
		{
			if (type == UnityEventType.Update && (Screen.width != screenWidth_ || Screen.height != screenHeight_))
			{
				screenWidth_ = Screen.width;
				screenHeight_ = Screen.height;
				Raise(UnityEventType.ScreenResize);
			}
			Raise(type);
		}

		protected void HandleBoolEvent(UnityEventType type, bool value)
		{
			if (type == UnityEventType.ApplicationPause)
				Paused = value;
			Raise(type);
		}

		void Raise(UnityEventType type)
		{
			List<Action> handlers;
			if (!handlers_.TryGetValue(type, out handlers) || handlers.Count == 0)
				return;

			// Handlers may subscribe or unsubscribe while they run.
			foreach (var handler in handlers.ToArray())
			{
				List<Action> once = Get(onceHandlers_, type);
				if (once.Remove(handler))
					handlers.Remove(handler);
				else if (!handlers.Contains(handler))
					continue;

				try
				{
					handler();
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}
			}
		}

		static List<Action> Get(Dictionary<UnityEventType, List<Action>> map, UnityEventType type)
		{
			List<Action> list;
			if (!map.TryGetValue(type, out list))
			{
				list = new List<Action>();
				map.Add(type, list);
			}
			return list;
		}
	}
}
