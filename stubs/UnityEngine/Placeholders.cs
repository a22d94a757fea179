// Placeholder assets (not a Unity type): the blank stand-ins for art and prefabs that are not in
// the repository. A placeholder prefab answers GetComponent/GetComponentInChildren for a missing
// concrete component by adding it and filling its serialized reference fields (public or
// [SerializeField]) with blank children named after the fields: a component field gets a child with
// that component (filled the same way, a few levels deep), a GameObject field a child, a Transform
// field a child's transform; arrays and lists are left empty.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 4;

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
					if (value == null)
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
				if (ft == typeof(GameObject))
				{
					f.SetValue(c, Child(c.gameObject, f.Name));
				}
				else if (ft == typeof(Transform))
				{
					f.SetValue(c, Child(c.gameObject, f.Name).transform);
				}
				else if (ft == typeof(RectTransform))
				{
					f.SetValue(c, Child(c.gameObject, f.Name).EnsureRectTransform());
				}
				else if (depth < MaxDepth && Concrete(ft) != null)
				{
					GameObject child = Child(c.gameObject, f.Name);
					Component added = child.AddComponentQuiet(Concrete(ft));
					Fill(added, depth + 1);
					Engine.ComponentAdded(added);
					f.SetValue(c, added);
				}
			}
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
