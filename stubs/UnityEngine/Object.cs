// Stand-in for Unity's Object: names, instance ids, "fake null" after Destroy (a destroyed object
// compares equal to null), Destroy (a GameObject leaves its parent at once), Instantiate (deep copy,
// see Cloner.cs) and the scene-wide Find helpers.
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

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName() { return name_; }
		internal virtual void SetName(string value) { name_ = value; }

		public int GetInstanceID() { return instanceId_; }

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

		public static implicit operator bool(Object o) { return !IsNull(o); }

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

		public static void DestroyImmediate(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Destroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null)
			{
				go.dontDestroyOnLoad_ = true;
			}
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type, false))
			{
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T), false))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindObjects(type, false)).ToArray(); }
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	/// Stand-in for Unity's ScriptableObject: a plain data asset made with CreateInstance.
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendMessageTo(so, "Awake");
			Engine.SendMessageTo(so, "OnEnable");
			return so;
		}
	}
}
