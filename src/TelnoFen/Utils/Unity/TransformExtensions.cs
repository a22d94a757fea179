/*
 * Transform extensions.
 */
using UnityEngine;

namespace TelnoFen.Utils.Unity
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Depth-first search of the hierarchy for the first transform with the name; the
		/// transform itself is a candidate only when includeSelf is set. Null when none.
		/// </summary>
		public static Transform FindChild(this Transform transform, string name, bool includeSelf)
		{
			if (includeSelf && transform.name == name)
				return transform;

			for (int i = 0; i < transform.childCount; i++)
			{
				Transform found = transform.GetChild(i).FindChild(name, true);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
