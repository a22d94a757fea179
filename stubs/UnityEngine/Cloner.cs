// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with all its components. Fields
// are copied by reflection as Unity's serializer would (public or [SerializeField], all fields of
// stand-in components); arrays, lists and [Serializable] classes are copied deeply, and references
// to objects inside the copied hierarchy point to their copies. Awake/OnEnable run once the copy
// is complete and placed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (sourceGo == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneStructure(sourceGo, map);
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			clone.name = sourceGo.name + "(Clone)";

			Transform t = clone.transform;
			t.localPosition_ = sourceGo.transform.localPosition_;
			t.localRotation_ = sourceGo.transform.localRotation_;
			t.localScale_ = sourceGo.transform.localScale_;
			if (parent != null)
			{
				if (position.HasValue || worldPositionStays)
				{
					Vector3 p = position ?? sourceGo.transform.position;
					Quaternion r = rotation ?? sourceGo.transform.rotation;
					t.AttachTo(parent);
					t.position = p;
					t.rotation = r;
				}
				else
				{
					t.AttachTo(parent);
				}
			}
			else
			{
				if (position.HasValue)
				{
					t.localPosition_ = position.Value;
					t.localRotation_ = rotation.Value;
				}
				t.AttachTo(null);
			}
			Engine.EnterScene(clone);
			return map[original];
		}

		static GameObject CloneStructure(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true, source.transform is RectTransform);
			go.activeSelf_ = source.activeSelf_;
			go.layer = source.layer;
			go.tag = source.tag;
			go.placeholder_ = source.placeholder_;
			map[source] = go;
			map[source.transform] = go.transform;
			RectTransform srcRect = source.transform as RectTransform;
			if (srcRect != null)
			{
				RectTransform rt = (RectTransform)go.transform;
				rt.anchorMin = srcRect.anchorMin;
				rt.anchorMax = srcRect.anchorMax;
				rt.pivot = srcRect.pivot;
				rt.sizeDelta = srcRect.sizeDelta;
				rt.offsetMin = srcRect.offsetMin;
				rt.offsetMax = srcRect.offsetMax;
			}
			foreach (Component c in source.components_)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject_ = go;
				if (c is Behaviour)
				{
					((Behaviour)copy).enabled_ = ((Behaviour)c).enabled_;
				}
				go.components_.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children_)
			{
				GameObject childCopy = CloneStructure(child.gameObject, map);
				Transform ct = childCopy.transform;
				ct.localPosition_ = child.localPosition_;
				ct.localRotation_ = child.localRotation_;
				ct.localScale_ = child.localScale_;
				ct.parent_ = go.transform;
				go.transform.children_.Add(ct);
			}
			return go;
		}

		static readonly HashSet<Type> bookkeepingTypes_ = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		/// The fields Unity would serialize on a component of this type (stand-in components: all).
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && !bookkeepingTypes_.Contains(t); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized)
					{
						continue;
					}
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || standIn)
					{
						yield return f;
					}
				}
			}
		}

		static bool IsStandIn(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm == "UnityEngine" || asm == "NGUI" || asm == "DOTween";
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
			{
				return value;
			}
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			if (depth > 8)
			{
				return value;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				}
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					dst.Add(CopyValue(item, map, depth + 1));
				}
				return dst;
			}
			// A null field stays null here, and an object keeps its runtime type. Unity's
			// serializer gives a plain [Serializable] field a new instance of its declared type,
			// even when the field was null.
			if (type.IsSerializable && !(value is IEnumerable))
			{
				// The copy's constructor and field initializers do not run here, and every
				// instance field is copied, including [NonSerialized] and private ones. Unity
				// instead builds such an object with its default constructor and fills only its
				// serialized fields.
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}
			// Any other object, such as a Dictionary or a class without [Serializable], ends up
			// shared by the original and the copy. Unity does not serialize such fields, so a
			// Unity clone keeps the value from its own field initializer.
			return value;
		}
	}
}
