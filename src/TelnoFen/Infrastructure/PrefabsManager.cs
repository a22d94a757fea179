/*
 * Loads prefab holders and makes instances of their prefabs by PrefabNames or PrefabNamesNGUI.
 * Load takes the holder named after its PrefabHolders member from Resources and registers its
 * prefabs by name; a prefab that no loaded holder brings is loaded from Resources by its name.
 * Instances are named after the prefab. The NGUI forms put the instance under a parent on the
 * parent's layer, as NGUI's AddChild does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class PrefabsManager : Singleton
	{
		readonly HashSet<PrefabHolders> loadedHolders_ = new HashSet<PrefabHolders>();
		readonly Dictionary<string, GameObject> prefabs_ = new Dictionary<string, GameObject>();

		public void Load(PrefabHolders holder)
		{
			if (loadedHolders_.Contains(holder))
				return;

			GameObject holderObject = Resources.Load<GameObject>(holder.ToString());
			if (holderObject == null)
			{
				Log.Error("Prefab holder {0} not found", holder);
				return;
			}
			loadedHolders_.Add(holder);

			PrefabHolder component = holderObject.GetComponent<PrefabHolder>();
			if (component != null && component.prefabs != null)
			{
				foreach (var prefab in component.prefabs)
				{
					if (prefab != null)
						prefabs_[prefab.name] = prefab;
				}
			}
		}

		public GameObject GetPrefab(PrefabNames name)
		{
			return GetPrefab(name.ToString());
		}

		public T Instantiate<T>(PrefabNames name) where T : Component
		{
			return Create(name.ToString(), null).GetComponent<T>();
		}

		/// <summary>
		/// The instance's name is prefix followed by the prefab's name.
		/// </summary>
		public GameObject Instantiate(PrefabNames name, string prefix)
		{
			GameObject go = Create(name.ToString(), null);
			go.name = prefix + go.name;
			return go;
		}

		public T InstantiateIn<T>(PrefabNames name, Transform parent) where T : Component
		{
			return Create(name.ToString(), parent).GetComponent<T>();
		}

		public T InstantiateNGUI<T>(PrefabNamesNGUI name) where T : Component
		{
			return Create(name.ToString(), null).GetComponent<T>();
		}

		public T InstantiateNGUIIn<T>(PrefabNamesNGUI name, GameObject parent) where T : Component
		{
			GameObject go = Create(name.ToString(), parent.transform);
			go.layer = parent.layer;
			return go.GetComponent<T>();
		}

		/// <summary>
		/// Also sets the text of the instance's label.
		/// </summary>
		public T InstantiateNGUIInAndSetUIText<T>(PrefabNamesNGUI name, GameObject parent, string text) where T : Component
		{
			T instance = InstantiateNGUIIn<T>(name, parent);
			instance.GetComponentInChildren<UILabel>().text = text;
			return instance;
		}

		GameObject GetPrefab(string name)
		{
			GameObject prefab;
			if (!prefabs_.TryGetValue(name, out prefab))
			{
				prefab = Resources.Load<GameObject>(name);
				if (prefab == null)
					throw new KeyNotFoundException("Prefab " + name + " not found");
				prefabs_[name] = prefab;
			}
			return prefab;
		}

		GameObject Create(string name, Transform parent)
		{
			GameObject go = Object.Instantiate(GetPrefab(name));
			go.name = name;
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}
	}
}
