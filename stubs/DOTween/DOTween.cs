// Stand-in for DOTween (Demigiant): tweens of float, Vector3 and (by Euler angles) Quaternion
// values, sequences of tweens and callbacks placed at absolute times, eases, loops (restart and
// yoyo) and auto-kill. Tweens play from creation and advance with the engine's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		OutBack,
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
	}

	public static class DOTween
	{
		static readonly List<Tween> playing_ = new List<Tween>();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Register(new Tweener(duration,
				() => { float from = getter(); return f => setter(from + (endValue - from) * f); }));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Register(new Tweener(duration,
				() => { Vector3 from = getter(); return f => setter(from + (endValue - from) * f); }));
		}

		/// <summary>Rotates from the current Euler angles to endValue's, angle by angle.</summary>
		public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
		{
			return Register(new Tweener(duration,
				() => { Vector3 from = getter().eulerAngles; return f => setter(Quaternion.Euler(from + (endValue - from) * f)); }));
		}

		public static Sequence Sequence()
		{
			return Register(new Sequence());
		}

		static T Register<T>(T tween) where T : Tween
		{
			playing_.Add(tween);
			// Removing first keeps exactly one registration, also after the engine was reset.
			Engine.FrameCallbacks -= Step;
			Engine.FrameCallbacks += Step;
			return tween;
		}

		internal static void Unregister(Tween tween)
		{
			playing_.Remove(tween);
		}

		/// <summary>Advances every top-level tween by one frame's time.</summary>
		static void Step(float deltaTime)
		{
			foreach (Tween tween in playing_.ToArray())
			{
				if (tween.killed_ || tween.nested_)
				{
					playing_.Remove(tween);
					continue;
				}
				if (!tween.playing_)
					continue;
				try
				{
					tween.Advance(deltaTime);
				}
				catch (Exception e)
				{
					// As DOTween's safe mode: a tween whose target broke (was destroyed) is killed.
					Debug.LogException(e);
					tween.Kill();
				}
			}
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.OutBack:
					const float s = 1.70158f;
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				default: return t;
			}
		}
	}

	/// <summary>
	/// A timeline of `duration` seconds played `loops` times (-1 = forever). Positions inside one
	/// loop run from 0 to duration, backwards on the odd loops of a yoyo.
	/// </summary>
	public abstract class Tween
	{
		internal float duration_;
		internal int loops_ = 1;
		internal LoopType loopType_ = LoopType.Restart;
		internal bool autoKill_ = true;
		internal bool playing_ = true;
		internal bool complete_;
		internal bool killed_;
		internal bool nested_;
		int completedLoops_;
		float inLoop_;

		/// <summary>Applies the timeline's state on the way from position `from` to `to`.</summary>
		internal abstract void Goto(float from, float to);

		/// <summary>Puts back the values the timeline started from.</summary>
		internal abstract void ResetToStart();

		float Position(float inLoop)
		{
			return loopType_ == LoopType.Yoyo && completedLoops_ % 2 == 1 ? duration_ - inLoop : inLoop;
		}

		internal void Advance(float deltaTime)
		{
			if (duration_ <= 0f)
			{
				Goto(0f, 0f);
				Complete();
				return;
			}
			float left = deltaTime;
			while (left > 0f && playing_ && !killed_)
			{
				float step = Math.Min(left, duration_ - inLoop_);
				float before = Position(inLoop_);
				inLoop_ += step;
				left -= step;
				Goto(before, Position(inLoop_));
				if (inLoop_ < duration_)
					break;
				completedLoops_++;
				inLoop_ = 0f;
				if (loops_ >= 0 && completedLoops_ >= loops_)
				{
					Complete();
					return;
				}
				if (loopType_ == LoopType.Restart)
					ResetToStart();
			}
		}

		void Complete()
		{
			playing_ = false;
			complete_ = true;
			if (autoKill_)
				Kill();
		}

		internal void Rewind()
		{
			if (killed_)
				return;
			ResetToStart();
			completedLoops_ = 0;
			inLoop_ = 0f;
			complete_ = false;
			playing_ = false;
		}

		internal void Kill()
		{
			killed_ = true;
			playing_ = false;
			DOTween.Unregister(this);
		}
	}

	public class Tweener : Tween
	{
		internal Ease ease_ = Ease.OutQuad;
		readonly Func<Action<float>> startup_;
		Action<float> apply_;

		/// <summary>startup reads the start value (when the tween first runs) and returns the applier.</summary>
		internal Tweener(float duration, Func<Action<float>> startup)
		{
			duration_ = duration;
			startup_ = startup;
		}

		internal bool started { get { return apply_ != null; } }

		internal override void Goto(float from, float to)
		{
			if (apply_ == null)
				apply_ = startup_();
			float t = duration_ > 0f ? Math.Clamp(to / duration_, 0f, 1f) : 1f;
			apply_(DOTween.Evaluate(ease_, t));
		}

		internal override void ResetToStart()
		{
			if (apply_ != null)
				apply_(DOTween.Evaluate(ease_, 0f));
		}
	}

	public class Sequence : Tween
	{
		class Item
		{
			public float at;
			public Tweener tween;
			public TweenCallback callback;
		}

		readonly List<Item> items_ = new List<Item>();

		internal Sequence() { }

		internal void Add(float atTime, Tweener tween, TweenCallback callback)
		{
			items_.Add(new Item { at = atTime, tween = tween, callback = callback });
			float end = atTime + (tween != null ? tween.duration_ : 0f);
			if (end > duration_)
				duration_ = end;
		}

		/// <summary>
		/// Runs the tweens whose time span the move touches (in timeline order, or reverse order
		/// when going back) and the callbacks whose time it passes.
		/// </summary>
		internal override void Goto(float from, float to)
		{
			bool forward = to >= from;
			for (int n = 0; n < items_.Count; n++)
			{
				if (!playing_ || killed_)
					return;
				Item item = items_[forward ? n : items_.Count - 1 - n];
				if (item.callback != null)
				{
					bool passed = forward
						? (from < item.at && item.at <= to) || (item.at == 0f && from == 0f && to > 0f)
						: to <= item.at && item.at < from;
					if (passed)
						item.callback();
					continue;
				}
				float localFrom = from - item.at;
				float localTo = to - item.at;
				float d = item.tween.duration_;
				bool touched = forward
					? localTo >= 0f && (localFrom < d || !item.tween.started)
					: localTo <= d && localFrom > 0f && item.tween.started;
				if (touched)
					item.tween.Goto(Math.Clamp(localFrom, 0f, d), Math.Clamp(localTo, 0f, d));
			}
		}

		internal override void ResetToStart()
		{
			for (int i = items_.Count - 1; i >= 0; i--)
			{
				if (items_[i].tween != null)
					items_[i].tween.ResetToStart();
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			var tweener = t as Tweener;
			if (tweener != null)
				tweener.ease_ = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (!t.nested_)
				t.loops_ = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (!t.nested_)
			{
				t.loops_ = loops == 0 ? 1 : loops;
				t.loopType_ = loopType;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			t.autoKill_ = autoKillOnCompletion;
			return t;
		}

		/// <summary>Places a tween at an absolute time of the sequence; from then on only the sequence drives it.</summary>
		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			var tweener = t as Tweener;
			if (tweener == null || tweener.nested_)
				return s;
			tweener.nested_ = true;
			DOTween.Unregister(tweener);
			s.Add(atPosition, tweener, null);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			s.Add(atPosition, null, callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			if (!t.killed_ && !t.nested_ && !t.complete_)
				t.playing_ = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (!t.nested_)
				t.playing_ = false;
			return t;
		}

		/// <summary>Back to the start values, paused.</summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (!t.nested_)
				t.Rewind();
		}

		public static bool IsPlaying(this Tween t)
		{
			return !t.killed_ && t.playing_;
		}
	}
}
