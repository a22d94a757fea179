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
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal virtual Bounds LocalBounds { get { return new Bounds(); } }

		/// World-space axis-aligned bounds.
		public Bounds bounds { get { return Physics.WorldBounds(transform, LocalBounds); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.RaycastCollider(this, ray, maxDistance, out hitInfo);
		}

		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

		internal virtual bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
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

		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				s[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, s);
			}
		}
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

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public sealed class PhysicMaterial : Object
	{
	}

	public struct LayerMask
	{
		int mask_;

		public int value { get { return mask_; } set { mask_ = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mask_; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask_ = intVal }; }

		static readonly string[] builtIn_ = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(builtIn_, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < builtIn_.Length ? builtIn_[layer] : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0)
				{
					m |= 1 << l;
				}
			}
			return m;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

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
				if (c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0 || !RaycastCollider(c, ray, maxDistance, out hit))
				{
					continue;
				}
				hits.Add(hit);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Engine.FindObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}
	}
}
