// Stand-in for the Unity player loop (not a Unity type): the host drives frames with
// Engine.Frame. It keeps the scene's root objects and live MonoBehaviours, sends their messages
// (found by reflection on public and private instance methods), runs delayed Destroys and the
// frame callbacks of the DOTween/NGUI stand-ins, and runs work posted from other threads
// (network messages) on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots_ = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
		static readonly List<Scheduled> scheduled_ = new List<Scheduled>();
		static readonly ConcurrentQueue<Action> posted_ = new ConcurrentQueue<Action>();
		static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> methods_ = new ConcurrentDictionary<(Type, string), MethodInfo[]>();
		static float fixedAccumulator_;

		/// The thread that drives frames (the first to touch the engine, then the one calling Frame).
		internal static int MainThreadId { get; private set; } = System.Threading.Thread.CurrentThread.ManagedThreadId;

		/// Called once a frame after FixedUpdate, with Time.deltaTime (DOTween and NGUI tweens).
		public static event Action<float> FrameCallbacks;

		/// Set by Application.Quit.
		public static bool QuitRequested { get; set; }

		public static void AddFrameCallback(Action<float> callback) { FrameCallbacks += callback; }

		public static void RemoveFrameCallback(Action<float> callback) { FrameCallbacks -= callback; }

		public static IEnumerable<GameObject> RootObjects
		{
			get { return roots_.FindAll(g => !g.destroyed_); }
		}

		/// Runs one frame: Time advances; posted work (network messages); pending Start; Update;
		/// FixedUpdate (as many steps as fit); frame callbacks; LateUpdate; delayed Destroy.
		public static void Frame(float deltaTime)
		{
			MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
			Time.Advance(Math.Max(0f, deltaTime));
			Input.BeginFrame();
			Action work;
			while (posted_.TryDequeue(out work))
			{
				Guard(work);
			}
			behaviours_.RemoveAll(b => b.destroyed_);
			RunStarts();
			Broadcast("Update", true);
			fixedAccumulator_ += Time.deltaTime;
			int steps = 0;
			// FixedUpdate runs here after Update in the same frame, while Unity runs its fixed
			// steps before Update.
			while (fixedAccumulator_ >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator_ -= Time.fixedDeltaTime;
				// Steps past the tenth in one frame are dropped: the accumulator is still drained,
				// but FixedUpdate is not sent and Time.fixedTime does not advance for them.
				if (steps++ < 10)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					Broadcast("FixedUpdate", true);
				}
			}
			Action<float> callbacks = FrameCallbacks;
			if (callbacks != null)
			{
				foreach (Action<float> cb in callbacks.GetInvocationList())
				{
					Guard(() => cb(Time.deltaTime));
				}
			}
			Broadcast("LateUpdate", true);
			RunScheduled();
		}

		/// Destroys every object and clears the engine's static state (for tests).
		public static void Reset()
		{
			foreach (GameObject root in roots_.ToArray())
			{
				root.DestroyNow();
			}
			roots_.Clear();
			behaviours_.Clear();
			scheduled_.Clear();
			Action ignored;
			while (posted_.TryDequeue(out ignored))
			{
			}
			fixedAccumulator_ = 0f;
			QuitRequested = false;
			UnityEngine.Networking.NetworkManager.Shutdown();
			UnityEngine.Networking.NetworkServer.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Gizmos.Reset();
			Screen.Reset();
		}

		/// Sends OnApplicationPause(paused) to the active behaviours (the host's pause/resume).
		public static void SetPaused(bool paused) { Broadcast("OnApplicationPause", false, paused); }

		/// Sends OnApplicationFocus(focused) to the active behaviours.
		public static void SetFocus(bool focused) { Broadcast("OnApplicationFocus", false, focused); }

		/// Sends OnDrawGizmos (or OnDrawGizmosSelected) to the active behaviours; what they draw
		/// is added to Gizmos.Drawn.
		public static void DrawGizmos(bool selected = false) { Broadcast(selected ? "OnDrawGizmosSelected" : "OnDrawGizmos", false); }

		/// Runs an action on the main thread during the next Frame (safe from any thread).
		public static void Post(Action action) { posted_.Enqueue(action); }

		internal static void SendApplicationQuit() { Broadcast("OnApplicationQuit", false); }

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- scene roots -------------------------------------------------------------------

		internal static void AddRoot(GameObject go)
		{
			if (!roots_.Contains(go))
			{
				roots_.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go) { roots_.Remove(go); }

		internal static void SetRootIndex(GameObject go, int index)
		{
			if (roots_.Remove(go))
			{
				roots_.Insert(Math.Max(0, Math.Min(index, roots_.Count)), go);
			}
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots_.ToArray())
			{
				Collect(root, all);
			}
			return all;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			if (go.destroyed_)
			{
				return;
			}
			all.Add(go);
			foreach (Transform child in go.transform_.children_)
			{
				Collect(child.gameObject_, all);
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in AllSceneObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.components_.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.destroyed_)
					{
						yield return c;
					}
				}
			}
		}

		// ---- life cycle ------------------------------------------------------------------------

		static void Register(MonoBehaviour mb)
		{
			if (!mb.registered_)
			{
				mb.registered_ = true;
				behaviours_.Add(mb);
			}
		}

		static List<MonoBehaviour> Behaviours(GameObject go, bool activeOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, activeOnly, list);
			return list;
		}

		static void CollectBehaviours(GameObject go, bool activeOnly, List<MonoBehaviour> list)
		{
			if (activeOnly && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components_)
			{
				if (c is MonoBehaviour)
				{
					list.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform_.children_)
			{
				CollectBehaviours(child.gameObject_, activeOnly, list);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed_ || !mb.gameObject_.activeInHierarchy)
			{
				return;
			}
			if (!mb.awoken_)
			{
				mb.awoken_ = true;
				SendMessageTo(mb, "Awake");
			}
			if (!mb.destroyed_ && mb.enabled_ && !mb.onEnableSent_ && mb.gameObject_.activeInHierarchy)
			{
				mb.onEnableSent_ = true;
				SendMessageTo(mb, "OnEnable");
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject_.isAsset_)
			{
				return;
			}
			Register(mb);
			Wake(mb);
		}

		/// A hierarchy joins the scene (an Instantiate copy, or an asset put under a scene object).
		internal static void EnterScene(GameObject go)
		{
			Transform parent = go.transform_.parent_;
			if (parent != null && parent.gameObject_.isAsset_)
			{
				return;
			}
			foreach (GameObject g in Subtree(go))
			{
				g.isAsset_ = false;
			}
			if (parent == null)
			{
				AddRoot(go);
			}
			foreach (MonoBehaviour mb in Behaviours(go, false))
			{
				Register(mb);
			}
			Activate(go);
		}

		static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(go, list);
			return list;
		}

		internal static void Activate(GameObject go)
		{
			if (go.isAsset_ || !go.activeInHierarchy)
			{
				return;
			}
			foreach (MonoBehaviour mb in Behaviours(go, true))
			{
				Wake(mb);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			if (go.isAsset_)
			{
				return;
			}
			foreach (MonoBehaviour mb in Behaviours(go, false))
			{
				if (mb.onEnableSent_ && !mb.gameObject_.activeInHierarchy)
				{
					mb.onEnableSent_ = false;
					SendMessageTo(mb, "OnDisable");
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject_ == null || mb.gameObject_.isAsset_ || mb.destroyed_)
			{
				return;
			}
			if (mb.enabled_)
			{
				Wake(mb);
			}
			else if (mb.onEnableSent_)
			{
				mb.onEnableSent_ = false;
				SendMessageTo(mb, "OnDisable");
			}
		}

		internal static void DestroyHierarchy(GameObject go)
		{
			foreach (Transform child in go.transform_.children_.ToArray())
			{
				DestroyHierarchy(child.gameObject_);
			}
			foreach (Component c in go.components_.ToArray())
			{
				DestroyComponentCore(c);
			}
			go.destroyed_ = true;
		}

		internal static void DestroyComponent(Component c)
		{
			DestroyComponentCore(c);
			c.gameObject_.RemoveComponent(c);
		}

		static void DestroyComponentCore(Component c)
		{
			if (c.destroyed_)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.onEnableSent_)
				{
					mb.onEnableSent_ = false;
					SendMessageTo(mb, "OnDisable");
				}
				if (mb.awoken_)
				{
					SendMessageTo(mb, "OnDestroy");
				}
			}
			c.destroyed_ = true;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours_.ToArray())
				{
					if (!mb.started_ && mb.awoken_ && !mb.destroyed_ && mb.isActiveAndEnabled)
					{
						mb.started_ = true;
						any = true;
						// Whatever Start returns is discarded. So an IEnumerator Start, which
						// Unity runs as a coroutine, runs none of its body here.
						SendMessageTo(mb, "Start");
					}
				}
				if (!any)
				{
					break;
				}
			}
		}

		static void Broadcast(string message, bool startedOnly, object arg = null)
		{
			foreach (MonoBehaviour mb in behaviours_.ToArray())
			{
				if (!mb.destroyed_ && (mb.started_ || !startedOnly) && mb.awoken_ && mb.isActiveAndEnabled)
				{
					SendMessageTo(mb, message, arg);
				}
			}
		}

		// ---- messages --------------------------------------------------------------------------

		static MethodInfo[] FindMethods(Type type, string name)
		{
			return methods_.GetOrAdd((type, name), key =>
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					MethodInfo[] found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
					if (found.Length > 0)
					{
						return found;
					}
				}
				return new MethodInfo[0];
			});
		}

		static MethodInfo Choose(MethodInfo[] methods, object arg, bool passNull, out object[] args)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					none = m;
				}
				else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))
				{
					one = m;
				}
			}
			if (arg != null && one != null)
			{
				args = new[] { arg };
				return one;
			}
			if (none != null)
			{
				args = null;
				return none;
			}
			args = new[] { arg };
			return passNull ? one : null;
		}

		/// Calls the named method on target if it has one; returns whether it had. Exceptions are
		/// logged as Unity does, and the caller goes on.
		internal static bool SendMessageTo(object target, string name, object arg = null)
		{
			object result;
			return TryInvoke(target, name, arg, false, out result);
		}

		/// SendMessage's call: a one-parameter method also receives a null argument.
		internal static bool SendUserMessage(object target, string name, object arg)
		{
			object result;
			return TryInvoke(target, name, arg, true, out result);
		}

		static bool TryInvoke(object target, string name, object arg, bool passNull, out object result)
		{
			result = null;
			MethodInfo[] methods = FindMethods(target.GetType(), name);
			if (methods.Length == 0)
			{
				return false;
			}
			object[] args;
			MethodInfo m = Choose(methods, arg, passNull, out args);
			if (m == null)
			{
				return false;
			}
			try
			{
				result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		// ---- timers -----------------------------------------------------------------------

		sealed class Scheduled
		{
			public float at;
			public Action action;
		}

		internal static void Schedule(float delay, Action action)
		{
			scheduled_.Add(new Scheduled { at = Time.time + delay, action = action });
		}

		static void RunScheduled()
		{
			foreach (Scheduled s in scheduled_.ToArray())
			{
				if (s.at > Time.time || !scheduled_.Contains(s))
				{
					continue;
				}
				scheduled_.Remove(s);
				Guard(s.action);
			}
		}
	}
}
