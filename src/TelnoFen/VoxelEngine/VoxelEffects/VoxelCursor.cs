/*
 * The highlight box around the voxel the player aims at, drawn with the settings' cursor material.
 * It is a little larger than a block so it shows over the block's faces, and has no collider, so
 * rays pass through it.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine.VoxelEffects
{
	public class VoxelCursor
	{
		private const float margin_ = 0.01f;

		private readonly GameObject box_;
		private readonly VoxelManagerSettings settings_;

		public VoxelCursor()
		{
			settings_ = SingletonManager.Get<VoxelManager>().Settings;

			box_ = GameObject.CreatePrimitive(PrimitiveType.Cube);
			box_.name = "VoxelCursor";
			Object.Destroy(box_.GetComponent<Collider>());
			box_.transform.localScale = Vector3.one * (1f + margin_ * 2f);
			box_.SetActive(false);
		}

		public void Set(VoxelKey globalKey)
		{
			// The material is read here, as the settings get it only once the map's atlas is in.
			box_.GetComponent<MeshRenderer>().sharedMaterial = settings_.CursorMaterial;
			box_.transform.position = globalKey.ToVector3() + Vector3.one * 0.5f;
		}

		public void SetVisible(bool visible)
		{
			box_.SetActive(visible);
		}
	}
}
