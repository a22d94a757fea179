// Stand-in for Unity's GameObject: a named node with a Transform and a list of components,
// active flags, layer and tag, SendMessage, CreatePrimitive. Objects made by `new` are in
// the scene; placeholder prefabs (Resources/AssetBundle) are assets outside it, and answer
// GetComponent for a missing component by adding and filling it (see Placeholders.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		internal Transform transform_;
		internal bool activeSelf_ = true;
		internal bool isAsset_;
		internal bool placeholder_;
		internal bool keptOnLoad_;
		string tag_ = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, false) { }

		internal GameObject(string name, bool asset, bool rectTransform)
		{
			this.name = name;
			isAsset_ = asset;
			transform_ = rectTransform ? new RectTransform() : new Transform();
			transform_.gameObject_ = this;
			components_.Add(transform_);
			if (!asset)
			{
				Engine.AddRoot(this);
			}
		}

		public Transform transform { get { return transform_; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		/// <summary>
		/// Any int is kept as the layer, whereas Unity accepts only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform_; t != null; t = t.parent_)
				{
					if (!t.gameObject_.activeSelf_)
					{
						return false;
					}
				}
				return !destroyed_;
			}
		}

		public string tag
		{
			get { return tag_; }
			// Any tag string is stored, and null or empty becomes "Untagged", whereas Unity
			// rejects a tag that is not defined in the Tag Manager with an error.
			set { tag_ = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value || destroyed_)
			{
				return;
			}
			activeSelf_ = value;
			if (value)
			{
				Engine.Activate(this);
			}
			else
			{
				Engine.Deactivate(this);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentQuiet(componentType);
			Engine.ComponentAdded(c);
			return c;
		}

		/// Adds the component (and those it requires) without sending Awake/OnEnable.
		internal Component AddComponentQuiet(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return transform_;
			}
			if (componentType == typeof(RectTransform))
			{
				return EnsureRectTransform();
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req != null && GetComponent(req) == null)
					{
						AddComponent(req);
					}
				}
			}
			if (typeof(UnityEngine.UI.Graphic).IsAssignableFrom(componentType))
			{
				EnsureRectTransform();
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject_ = this;
			components_.Add(c);
			MeshFilter filter = c is MeshCollider ? FindComponent(typeof(MeshFilter)) as MeshFilter : null;
			if (filter != null)
			{
				// As in Unity, a new mesh collider takes the object's mesh.
				((MeshCollider)c).sharedMesh = filter.sharedMesh;
			}
			return c;
		}

		internal RectTransform EnsureRectTransform()
		{
			RectTransform rt = transform_ as RectTransform;
			if (rt != null)
			{
				return rt;
			}
			rt = new RectTransform();
			rt.gameObject_ = this;
			rt.localPosition_ = transform_.localPosition_;
			rt.localRotation_ = transform_.localRotation_;
			rt.localScale_ = transform_.localScale_;
			rt.parent_ = transform_.parent_;
			if (rt.parent_ != null)
			{
				rt.parent_.children_[rt.parent_.children_.IndexOf(transform_)] = rt;
			}
			rt.children_.AddRange(transform_.children_);
			foreach (Transform child in rt.children_)
			{
				child.parent_ = rt;
			}
			transform_.destroyed_ = true;
			components_[0] = rt;
			transform_ = rt;
			return rt;
		}

		internal void RemoveComponent(Component c)
		{
			components_.Remove(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			if (c == null && placeholder_ && !destroyed_)
			{
				c = Placeholders.AddFilled(this, type);
			}
			return c;
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in components_)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed_)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components_)
			{
				if (c is T && !c.destroyed_)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component found = FindInChildren(this, type, includeInactive);
			if (found == null && placeholder_ && !destroyed_)
			{
				found = Placeholders.AddFilled(this, type);
			}
			return found;
		}

		static Component FindInChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return null;
			}
			Component c = go.FindComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in go.transform_.children_)
			{
				c = FindInChildren(child.gameObject_, type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform_.children_.ToArray())
			{
				CollectInChildren(child.gameObject_, includeInactive, list);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform_; t != null; t = t.parent_)
			{
				if (!t.gameObject_.activeInHierarchy)
				{
					continue;
				}
				Component c = t.gameObject_.FindComponent(typeof(T));
				if (c != null)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components_.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed_)
				{
					received |= Engine.SendUserMessage(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal override void DestroyNow()
		{
			if (destroyed_)
			{
				return;
			}
			transform_.AttachTo(null, false);
			Engine.DestroyHierarchy(this);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.CreateBox(type.ToString(), type == PrimitiveType.Plane ? new Vector3(10f, 0f, 10f) : (type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f) : Vector3.one));
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			switch (type)
			{
				case PrimitiveType.Sphere:
					go.AddComponent<SphereCollider>();
					break;
				case PrimitiveType.Plane:
				case PrimitiveType.Quad:
					go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
					break;
				default:
					go.AddComponent<BoxCollider>();
					break;
			}
			return go;
		}
	}

	/// <summary>
	/// Unlike Unity's PrimitiveType, this enum has no Capsule (1) or Cylinder (2), so
	/// CreatePrimitive cannot build those shapes here.
	/// </summary>
	public enum PrimitiveType
	{
		Sphere = 0,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
