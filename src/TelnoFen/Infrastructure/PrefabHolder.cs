/*
 * The component of a prefab holder (a PrefabHolders asset in Resources): the prefabs it brings,
 * each found by its name, which is its PrefabNames or PrefabNamesNGUI name.
 */
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class PrefabHolder : MonoBehaviour
	{
		public GameObject[] prefabs;
	}
}
