// Stand-ins for Unity's colliders and Physics raycasts: a ray is tested against the world-space
// bounding box of every enabled collider of an active scene object (mesh colliders then against
// their triangles); a ray starting inside a collider does not hit it, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal virtual Bounds LocalBounds { get { return new Bounds(); } }

		/// World-space axis-aligned bounds.
		public Bounds bounds { get { return Physics.WorldBounds(transform, LocalBounds); } }

		internal virtual bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			// The world bounds are axis-aligned, so a rotated box is hit where its enclosing
			// axis-aligned box is, and the normal comes from that box's nearest face; Unity tests
			// the oriented box itself.
			Bounds b = bounds;
			float d;
			if (!b.IntersectRay(ray, out d) || d <= 0f || d > maxDistance)
			{
				return false;
			}
			Vector3 p = ray.GetPoint(d);
			hit = new RaycastHit { point = p, distance = d, collider = this, normal = Physics.BoxNormal(b, p) };
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		/// <summary>
		/// A sphere is hit at the surface of its bounding cube, not at the sphere itself as in
		/// Unity, so distances and normals differ except along the axes.
		/// </summary>
		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); } }

		internal override bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (sharedMesh == null || convex)
			{
				// A convex mesh is tested against its bounding box, unlike Unity, which tests its
				// convex hull.
				return sharedMesh != null && base.RaycastLocal(ray, maxDistance, out hit);
			}
			float d;
			if (!bounds.IntersectRay(ray, out d) || d > maxDistance)
			{
				return false;
			}
			Vector3[] v = sharedMesh.VerticesNoCopy;
			Transform t = transform;
			float best = maxDistance;
			bool found = false;
			foreach (int[] tris in sharedMesh.SubmeshesNoCopy)
			{
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					if (tris[i] >= v.Length || tris[i + 1] >= v.Length || tris[i + 2] >= v.Length)
					{
						continue;
					}
					Vector3 a = t.TransformPoint(v[tris[i]]), b = t.TransformPoint(v[tris[i + 1]]), c = t.TransformPoint(v[tris[i + 2]]);
					float dist;
					if (Physics.RayTriangle(ray, a, b, c, out dist) && dist < best)
					{
						best = dist;
						found = true;
						Vector3 n = Vector3.Cross(b - a, c - a).normalized;
						hit = new RaycastHit { point = ray.GetPoint(dist), distance = dist, collider = this, normal = Vector3.Dot(n, ray.direction) > 0f ? -n : n };
					}
				}
			}
			return found;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 min = local.min, max = local.max;
			Bounds b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
			}
			return b;
		}

		internal static Vector3 BoxNormal(Bounds b, Vector3 p)
		{
			Vector3 min = b.min, max = b.max, best = Vector3.up;
			float bestDist = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float dMin = Math.Abs(p[axis] - min[axis]), dMax = Math.Abs(p[axis] - max[axis]);
				if (dMin < bestDist)
				{
					bestDist = dMin;
					best = Vector3.zero;
					best[axis] = -1f;
				}
				if (dMax < bestDist)
				{
					bestDist = dMax;
					best = Vector3.zero;
					best[axis] = 1f;
				}
			}
			return best;
		}

		/// Möller-Trumbore, both faces.
		internal static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
		{
			distance = 0f;
			Vector3 e1 = b - a, e2 = c - a;
			Vector3 p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1E-08f)
			{
				return false;
			}
			float inv = 1f / det;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f)
			{
				return false;
			}
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(ray.direction, q) * inv;
			if (v < 0f || u + v > 1f)
			{
				return false;
			}
			distance = Vector3.Dot(e2, q) * inv;
			return distance > 0f;
		}

		internal static bool RaycastCollider(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
			{
				return false;
			}
			return c.RaycastLocal(ray, maxDistance, out hit);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Engine.FindObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				RaycastHit hit;
				// Trigger colliders are never hit here, while Unity hits them by default through
				// Physics.queriesHitTriggers.
				if (c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0 || !RaycastCollider(c, ray, maxDistance, out hit))
				{
					continue;
				}
				hits.Add(hit);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
	}
}
