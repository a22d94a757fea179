/*
 * GameObject helpers.
 */
using UnityEngine;

namespace TelnoFen.Utils.Unity
{
	public static class GameObjectUtils
	{
		/// <summary>
		/// Puts the object and all its descendants on the layer.
		/// </summary>
		public static void SetLayerRecursive(GameObject gameObject, int layer)
		{
			gameObject.layer = layer;
			Transform transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; i++)
				SetLayerRecursive(transform.GetChild(i).gameObject, layer);
		}
	}
}
