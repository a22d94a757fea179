/*
 * The cracks drawn over the block being dug: a box just larger than the block's cell, drawn with
 * the settings' destroy material, whose "_Step" the digger moves from 10 (no cracks) towards 0.01
 * (fully cracked). Set puts it on a block and shows it; Hide takes it away.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine.VoxelEffects
{
	public class VoxelCracks
	{
		private const float margin_ = 0.005f;

		private readonly GameObject box_;
		private readonly VoxelManagerSettings settings_;
		private readonly MeshRenderer renderer_;

		public VoxelCracks()
		{
			settings_ = SingletonManager.Get<VoxelManager>().Settings;

			box_ = GameObject.CreatePrimitive(PrimitiveType.Cube);
			box_.name = "VoxelCracks";
			Object.Destroy(box_.GetComponent<Collider>());
			renderer_ = box_.GetComponent<MeshRenderer>();
			box_.transform.localScale = Vector3.one * (1f + margin_ * 2f);
			box_.SetActive(false);
		}

		public Material SharedMaterial
		{
			get { return renderer_.sharedMaterial; }
		}

		public void Set(VoxelKey key, int modelId, byte rotation)
		{
			// The material is read here, as the settings get it only once the map's atlas is in.
			renderer_.sharedMaterial = settings_.CursorDestroyMaterial;
			box_.transform.position = key.ToVector3() + Vector3.one * 0.5f;
			box_.SetActive(true);
		}

		public void Hide()
		{
			box_.SetActive(false);
		}
	}
}
