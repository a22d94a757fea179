// Placeholder assets (not a Unity type): the blank stand-ins for art and prefabs that are not in
// the repository. A placeholder prefab answers GetComponent/GetComponentInChildren for a missing
// concrete component by adding it and filling its serialized reference fields (public or
// [SerializeField]) with blank children named after the fields: a component field gets a child with
// that component (filled the same way, a few levels deep), a GameObject field a child, a Transform
// field a child's transform; arrays and lists are left empty. A prefab described by a file
// Resources/<name>.prefab.json, e.g. {"components": ["PlayerPanelUISlot"], "arrays": {"toggles": 2}},
// carries those components (full type names) on its root (a root component's field of the type of
// another root component refers to it), and while they are filled an array field
// (or public array property, as a renderer's sharedMaterials) of a listed name gets that many
// elements, children named <field><i> filled like other fields (other assets: blank ones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 4;

		/// Element counts of array fields by field name, while a described prefab is built.
		static Dictionary<string, int> arrayCounts_;

		public static Object CreateAsset(Type type, string name)
		{
			Object asset;
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				asset = CreatePrefab(name);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = CreatePrefab(name);
				asset = prefab.GetComponent(type);
			}
			else if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				asset = new Texture2D(2, 2);
			}
			else if (type == typeof(Material))
			{
				asset = new Material(Shader.Find("Standard"));
			}
			else if (type == typeof(TextAsset))
			{
				asset = new TextAsset("");
			}
			else if (type == typeof(Shader))
			{
				asset = Shader.Find(name);
			}
			else if (type == typeof(Sprite))
			{
				asset = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), Vector2.zero);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				asset = ScriptableObject.CreateInstance(type);
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			if (asset != null)
			{
				asset.name = name;
			}
			return asset;
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, true, false);
			go.placeholder_ = true;
			return go;
		}

		/// The prefab a Resources/<name>.prefab.json file describes.
		public static GameObject CreatePrefab(string name, string json)
		{
			GameObject go = CreatePrefab(name);
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement e;
				arrayCounts_ = new Dictionary<string, int>();
				if (doc.RootElement.TryGetProperty("arrays", out e))
				{
					foreach (JsonProperty p in e.EnumerateObject())
					{
						arrayCounts_[p.Name] = p.Value.GetInt32();
					}
				}
				try
				{
					if (doc.RootElement.TryGetProperty("components", out e))
					{
						foreach (JsonElement c in e.EnumerateArray())
						{
							AddFilled(go, FindType(c.GetString()) ?? throw new InvalidOperationException("prefab " + name + ": no type " + c.GetString()));
						}
					}
				}
				finally
				{
					arrayCounts_ = null;
				}
			}
			return go;
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null)
				{
					return t;
				}
			}
			return null;
		}

		static Type Concrete(Type type)
		{
			if (type == typeof(Renderer))
			{
				return typeof(MeshRenderer);
			}
			if (type == typeof(Collider))
			{
				return typeof(BoxCollider);
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters
				|| type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
			{
				return null;
			}
			return type;
		}

		/// Adds the component of the given type to a placeholder object, fills it, then wakes it.
		public static Component AddFilled(GameObject go, Type type)
		{
			if (type == typeof(RectTransform))
			{
				return go.EnsureRectTransform();
			}
			Type concrete = Concrete(type);
			if (concrete == null)
			{
				return null;
			}
			Component c = go.AddComponentQuiet(concrete);
			Fill(c, 0);
			Engine.ComponentAdded(c);
			return c;
		}

		static void Fill(Component c, int depth)
		{
			if (arrayCounts_ != null)
			{
				foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					int count;
					if (p.PropertyType.IsArray && p.CanWrite && arrayCounts_.TryGetValue(p.Name, out count))
					{
						p.SetValue(c, Elements(c.gameObject, p.PropertyType.GetElementType(), p.Name, count, depth));
					}
				}
			}
			foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				{
					continue;
				}
				object value = f.GetValue(c);
				Type ft = f.FieldType;
				if (ft.IsArray)
				{
					int count;
					if (arrayCounts_ != null && arrayCounts_.TryGetValue(f.Name, out count) && (value == null || ((Array)value).Length == 0))
					{
						f.SetValue(c, Elements(c.gameObject, ft.GetElementType(), f.Name, count, depth));
					}
					else if (value == null)
					{
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					}
					continue;
				}
				if (typeof(IList).IsAssignableFrom(ft) && ft.IsGenericType && !ft.IsAbstract && !ft.IsInterface)
				{
					if (value == null)
					{
						f.SetValue(c, Activator.CreateInstance(ft));
					}
					continue;
				}
				if (value is Object && (Object)value != null)
				{
					continue;
				}
				if (value != null && !(value is Object))
				{
					continue;
				}
				// On a described prefab's root, a component field takes the root's own component of that type.
				object made = (arrayCounts_ != null && depth == 0 && typeof(MonoBehaviour).IsAssignableFrom(ft) ? c.gameObject.FindComponent(ft) : null)
					?? Make(c.gameObject, ft, f.Name, depth);
				if (made != null)
				{
					f.SetValue(c, made);
				}
			}
		}

		static Array Elements(GameObject parent, Type type, string name, int count, int depth)
		{
			Array array = Array.CreateInstance(type, count);
			for (int i = 0; i < count; i++)
			{
				object element = Make(parent, type, name + i, depth);
				array.SetValue(element ?? (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) ? CreateAsset(type, name + i) : null), i);
			}
			return array;
		}

		/// A blank child of parent named name giving a value of type ft, or null.
		static object Make(GameObject parent, Type ft, string name, int depth)
		{
			if (ft == typeof(GameObject))
			{
				return Child(parent, name);
			}
			if (ft == typeof(Transform))
			{
				return Child(parent, name).transform;
			}
			if (ft == typeof(RectTransform))
			{
				return Child(parent, name).EnsureRectTransform();
			}
			if (depth < MaxDepth && Concrete(ft) != null)
			{
				GameObject child = Child(parent, name);
				Component added = child.AddComponentQuiet(Concrete(ft));
				Fill(added, depth + 1);
				Engine.ComponentAdded(added);
				return added;
			}
			return null;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, true, false);
			child.placeholder_ = true;
			child.transform.AttachTo(parent.transform);
			if (!parent.isAsset_)
			{
				Engine.EnterScene(child);
			}
			return child;
		}
	}
}
