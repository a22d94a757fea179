/*
 * A flat cloud layer over the world at the content's cloud height, drifting slowly along x.
 * Made on the first update, once the cloud material exists.
 */
using TelnoFen.MagicCraft.Content;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	/// <summary>
	/// Keeps one quad of Size units under the settings' parent and moves it along x on each
	/// UpdateClouds call, so the call is needed every frame; x stays between -Size/4 and 0.
	/// </summary>
	public class VoxelClouds
	{
		private const float Size = 512;
		private const float Speed = 0.5f;
		private readonly VoxelManagerSettings settings_;
		private GameObject clouds_;

		public VoxelClouds(VoxelManagerSettings settings)
		{
			settings_ = settings;
		}

		public void UpdateClouds()
		{
			// Built on the first call, so settings_.parent must exist by then.
			if (clouds_ == null)
			{
				clouds_ = new GameObject("Clouds");
				clouds_.transform.SetParent(settings_.parent.transform, false);
				var mesh = new UnityEngine.Mesh();
				mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, Size), new Vector3(Size, 0, Size), new Vector3(Size, 0, 0) };
				mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
				mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
				clouds_.AddComponent<MeshFilter>().sharedMesh = mesh;
				clouds_.AddComponent<MeshRenderer>().sharedMaterial = settings_.CloudMaterial;
				// With Size 512 the quad starts at -128 on x and z and covers -128 to 384 on both.
				clouds_.transform.position = new Vector3(-Size / 4, ContentMap.ClientSettings.CloudsHeight, -Size / 4);
			}
			Vector3 position = clouds_.transform.position;
			position.x += Speed * Time.deltaTime;
			// Example: at 0.5 units a second, x climbs from -128 to 0 in 256 seconds, then drops
			// back by 128.
			if (position.x > 0)
			{
				position.x -= Size / 4;
			}
			clouds_.transform.position = position;
		}
	}
}
