// Stand-in for Unity's MonoBehaviour: the script base class. Its messages (Awake, OnEnable, Start,
// Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplication*) are found by reflection and
// sent by Engine; coroutines and Invoke are stepped by Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken_;
		internal bool onEnableSent_;
		internal bool started_;
		internal bool registered_;

		public bool useGUILayout { get; set; }

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			Engine.StartCoroutine(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.InvokeMethod(this, methodName, value) as IEnumerator;
			return routine == null ? null : StartCoroutine(routine);
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped_ = true; }

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine_ == routine); }

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName_ == methodName); }

		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Schedule(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Engine.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

		public bool IsInvoking() { return Engine.IsInvoking(this, null); }

		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public class YieldInstruction
	{
	}

	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested).
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner_;
		internal readonly IEnumerator routine_;
		internal readonly string methodName_;
		internal readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal object waitFor_;
		internal int waitFrame_;
		internal float waitUntil_;
		internal bool stopped_;
		internal bool done_;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			owner_ = owner;
			routine_ = routine;
			methodName_ = routine.GetType().Name;
			int lt = methodName_.IndexOf('<'), gt = methodName_.IndexOf('>');
			if (lt >= 0 && gt > lt)
			{
				methodName_ = methodName_.Substring(lt + 1, gt - lt - 1);
			}
			stack_.Push(routine);
		}

		bool Waiting()
		{
			object w = waitFor_;
			if (w == null)
			{
				return Time.frameCount <= waitFrame_;
			}
			if (w is WaitForSeconds)
			{
				return Time.time < waitUntil_;
			}
			if (w is WaitForSecondsRealtime)
			{
				return Time.realtimeSinceStartup < waitUntil_;
			}
			if (w is Coroutine)
			{
				return !((Coroutine)w).done_;
			}
			if (w is CustomYieldInstruction)
			{
				return ((CustomYieldInstruction)w).keepWaiting;
			}
			if (w is AsyncOperation)
			{
				return !((AsyncOperation)w).isDone;
			}
			return Time.frameCount <= waitFrame_;
		}

		/// Runs the coroutine up to its next yield; returns false once it has finished.
		internal bool Step()
		{
			while (stack_.Count > 0)
			{
				if (stopped_ || owner_ == null)
				{
					break;
				}
				if (Waiting())
				{
					return true;
				}
				IEnumerator top = stack_.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!moved)
				{
					stack_.Pop();
					waitFor_ = null;
					waitFrame_ = -1;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					stack_.Push((IEnumerator)y);
					waitFor_ = null;
					waitFrame_ = -1;
					continue;
				}
				waitFor_ = y;
				waitFrame_ = Time.frameCount;
				if (y is WaitForSeconds)
				{
					waitUntil_ = Time.time + ((WaitForSeconds)y).seconds_;
				}
				else if (y is WaitForSecondsRealtime)
				{
					waitUntil_ = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).waitTime;
				}
				return true;
			}
			done_ = true;
			return false;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;

		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		float until_ = -1f;

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (until_ < 0f)
				{
					until_ = Time.realtimeSinceStartup + waitTime;
				}
				return Time.realtimeSinceStartup < until_;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate_;

		public WaitUntil(Func<bool> predicate) { predicate_ = predicate; }

		public override bool keepWaiting { get { return !predicate_(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate_;

		public WaitWhile(Func<bool> predicate) { predicate_ = predicate; }

		public override bool keepWaiting { get { return predicate_(); } }
	}

	/// Stand-in for Unity's AsyncOperation: done when isDone (stand-in operations finish at once).
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
