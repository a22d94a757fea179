/*
 * A copy of a Transform's position, rotation and scale, taken when t is set, so a generator can
 * map points between its own space and the world without touching the engine (off the main
 * thread too).
 */
using UnityEngine;

namespace TelnoFen.VoxelGenerator
{
	public class WrappedTransform
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = new Vector3(1, 1, 1);
		private Transform t_;

		public Transform t
		{
			get { return t_; }
			set
			{
				t_ = value;
				position = value.position;
				rotation = value.rotation;
				scale = value.localScale;
			}
		}

		public Vector3 LocalToWorld(Vector3 local)
		{
			return rotation * new Vector3(local.x * scale.x, local.y * scale.y, local.z * scale.z) + position;
		}

		public Vector3 WorldToLocal(Vector3 world)
		{
			Vector3 p = new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w) * (world - position);
			return new Vector3(p.x / scale.x, p.y / scale.y, p.z / scale.z);
		}
	}
}
