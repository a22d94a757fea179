/*
 * The view of an item that has neither a tool model nor a voxel: a flat quad standing in for the
 * item's icon, under an empty "ArtikulView" object. Built for the hand, both go on layer 9, which
 * only the weapon camera draws. Dispose destroys both.
 */
using System;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class ArtikulView : IDisposable
	{
		private GameObject quad_;

		public ArtikulView(int artikulId, bool hand = false)
		{
			View = new GameObject("ArtikulView");
			quad_ = GameObject.CreatePrimitive(PrimitiveType.Quad);
			quad_.name = "Icon " + artikulId;
			UnityEngine.Object.Destroy(quad_.GetComponent<Collider>());
			quad_.transform.SetParent(View.transform, false);
			if (hand)
			{
				View.layer = (int)UnityLayers.HandEnviroment;
				quad_.layer = (int)UnityLayers.HandEnviroment;
			}
		}

		public GameObject View { get; private set; }

		public void Dispose()
		{
			UnityEngine.Object.Destroy(quad_);
			UnityEngine.Object.Destroy(View);
			quad_ = null;
			View = null;
		}
	}
}
