/*
 * Keeps the scene objects registered with it alive through a scene load and destroys them when the
 * service is disposed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class PermanentUnityObjects : Singleton
	{
		readonly List<GameObject> objects_ = new List<GameObject>();

		public void Add(GameObject go)
		{
			Object.DontDestroyOnLoad(go);
			objects_.Add(go);
		}

		public override void Dispose()
		{
			foreach (var go in objects_)
			{
				if (go != null)
					Object.Destroy(go);
			}
			objects_.Clear();
		}
	}
}
