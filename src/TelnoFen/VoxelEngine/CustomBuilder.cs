/*
 * Places a voxel's own mesh at the voxel centre when it has one, and otherwise falls back to
 * ordinary box faces. For torch-style voxels, the rotation and a small shift come from a facing
 * direction; other meshes use boxData.rotor. MaxQuadPerVoxel reports the mesh's visibleQuadCount,
 * which is the same size Build requests from meshHolder.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class CustomBuilder : BoxBuilder
	{
		public CustomBuilder(Vector2 uvSize)
			: base(uvSize)
		{
			transparent = true;
		}

		/// <summary>
		/// Meshes are pushed relative to the voxel's middle, so boxData.offset plus this point
		/// gives the cell centre.
		/// </summary>
		private static Vector3 center = new Vector3 (0.5f,0.5f,0.5f);

		public override int MaxQuadPerVoxel(VoxelData data)
		{
			if (data.Mesh == null)
			{
				return base.MaxQuadPerVoxel(data);
			}
			return data.Mesh.visibleQuadCount;
		}

		protected override void Build(BoxData boxData)
		{
			var mesh = boxData.voxelData.Mesh;
			if (mesh == null)
			{
				BuildMesh(boxData);
			}
			else
			{
				var target = boxData.meshHolder.GetMeshForQuads(mesh.visibleQuadCount);
				if (boxData.voxelData.TorchRotation)
				{
					Vector3 posOffset = Vector3.zero;
					Quaternion rot = Quaternion.identity;
					var dir =VoxelMath.DirectionFromRotation(boxData.rotation);
					// Direction 0 leaves the mesh upright. Directions 1 to 4 tilt it 30 degrees
					// and shift it 0.3 sideways and 0.1 up, and 5 turns it over about Z. Any other
					// value keeps the identity rotation and no shift.
					switch (dir)
					{
						case 0:
							rot = Quaternion.Euler(0, 0, 0);
							break;
						case 1:
							rot = Quaternion.Euler(0, 0, 30);
							posOffset = new Vector3(0.3f, 0.1f, 0.0f );
							break;
						case 2:
							rot = Quaternion.Euler(30, 0, 0);
							posOffset = new Vector3(0, 0.1f,-0.3f);
							break;
						case 3:
							rot = Quaternion.Euler(0, 0, -30);
							posOffset = new Vector3(-0.3f, 0.1f, 0.0f);
							break;
						case 4:
							rot = Quaternion.Euler(-30, 0, 0);
							posOffset = new Vector3(0, 0.1f, 0.3f);
							break;
						case 5:
							rot = Quaternion.Euler(0, 0, 180);
							posOffset = new Vector3(0, 0.0f, 0.0f);
							break;
					}
					target.PushMesh(mesh, boxData.offset + center + posOffset, rot, boxData.colors[6]);
				}
				else
				{
					target.PushMesh(mesh, boxData.offset + center, boxData.rotor, boxData.colors[6]);
				}
			}
		}
	}
}
