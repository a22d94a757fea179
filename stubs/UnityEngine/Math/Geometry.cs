// Stand-ins for Unity's Rect (min = (x, y), max = (x + width, y + height)), Bounds (centre and
// extents) and Ray.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		/// <summary>
		/// Unity's xMin returns x itself even for a negative width, but this stub returns the
		/// smaller edge, so a negative-width Rect acts as its mirror in min, max and Contains.
		/// </summary>
		public float xMin { get { return Math.Min(x, x + width); } }
		public float yMin { get { return Math.Min(y, y + height); } }
		public float xMax { get { return Math.Max(x, x + width); } }
		public float yMax { get { return Math.Max(y, y + height); } }

		public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
		public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }
	}

	[Serializable]
	public struct Bounds
	{
		Vector3 center_;
		Vector3 extents_;

		public Bounds(Vector3 center, Vector3 size) { center_ = center; extents_ = size * 0.5f; }

		public Vector3 center { get { return center_; } set { center_ = value; } }
		public Vector3 size { get { return extents_ * 2f; } set { extents_ = value * 0.5f; } }
		public Vector3 min { get { return center_ - extents_; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center_ + extents_; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents_ = (max - min) * 0.5f;
			center_ = min + extents_;
		}

		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		/// Slab test; distance is along the (normalized) ray direction, 0 when the origin is inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tMin = 0f, tMax = float.MaxValue;
			Vector3 a = min, b = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1E-09f)
				{
					if (o < a[i] || o > b[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
				if (t1 > t2)
				{
					float t = t1; t1 = t2; t2 = t;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					distance = 0f;
					return false;
				}
			}
			distance = tMin;
			return true;
		}
	}

	public struct Ray
	{
		Vector3 origin_;
		Vector3 direction_;

		public Ray(Vector3 origin, Vector3 direction) { origin_ = origin; direction_ = direction.normalized; }

		public Vector3 origin { get { return origin_; } set { origin_ = value; } }
		public Vector3 direction { get { return direction_; } set { direction_ = value.normalized; } }

		public Vector3 GetPoint(float distance) { return origin_ + direction_ * distance; }
	}
}
