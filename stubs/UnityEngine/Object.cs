// Stand-in for Unity's Object: names, instance ids, "fake null" after Destroy (a destroyed object
// compares equal to null), Destroy (a GameObject leaves its parent at once), Instantiate (deep copy,
// see Cloner.cs) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId_;

		int instanceId_ = Interlocked.Increment(ref nextInstanceId_);
		string name_ = "";
		internal bool destroyed_;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return name_; }
		internal virtual void SetName(string value) { name_ = value; }

		internal void NewInstanceId() { instanceId_ = Interlocked.Increment(ref nextInstanceId_); }

		/// Copy of a non-GameObject asset for Instantiate; subclasses copy their own arrays.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.NewInstanceId();
			copy.destroyed_ = false;
			return copy;
		}

		internal virtual void DestroyNow() { destroyed_ = true; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed_; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode() { return instanceId_; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (t > 0f)
			{
				Engine.Schedule(t, () => { if (!IsNull(obj)) obj.DestroyNow(); });
				return;
			}
			obj.DestroyNow();
		}

		/// The object's root stays when a scene is loaded (SceneManager.LoadScene).
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null)
				return;
			Transform root = go.transform;
			while (root.parent != null)
				root = root.parent;
			root.gameObject.keptOnLoad_ = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	}

	/// Stand-in for Unity's ScriptableObject: a plain data asset made with CreateInstance.
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendMessageTo(so, "Awake");
			Engine.SendMessageTo(so, "OnEnable");
			return so;
		}
	}
}
