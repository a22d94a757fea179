/*
 * Builds the mesh of one block for an item that places a voxel (the block held in the hand): the
 * voxel's builder makes the block's mesh, drawn with the voxel material, under the given parent.
 * A voxel without a builder gets a plain cube.
 */
using TelnoFen.MagicCraft.Content;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public static class VoxelSingleRenderer
	{
		public static GameObject RenderVoxel(int artikulId, Transform parent)
		{
			VoxelManager voxelManager = SingletonManager.Get<VoxelManager>();

			VoxelData voxelData;
			MeshBuilder builder;
			voxelManager.Settings.GetMeshData((ushort)ContentMap.Artikuls[artikulId].voxel_id, out voxelData, out builder);

			GameObject view;
			if (builder == null)
			{
				view = GameObject.CreatePrimitive(PrimitiveType.Cube);
				Object.Destroy(view.GetComponent<Collider>());
			}
			else
			{
				view = new GameObject("voxel " + artikulId);
				var meshFilter = view.AddComponent<MeshFilter>();
				meshFilter.sharedMesh = new UnityEngine.Mesh();
				builder.BuildSingleVoxel(voxelData, meshFilter.sharedMesh);
				view.AddComponent<MeshRenderer>().sharedMaterial = voxelManager.Settings.VoxelMaterial;
			}
			view.transform.SetParent(parent, false);
			return view;
		}
	}
}
