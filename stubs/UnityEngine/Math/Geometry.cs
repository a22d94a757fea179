// Stand-ins for Unity's Rect (min = (x, y), max = (x + width, y + height)), Bounds (centre and
// extents), Ray and Plane.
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
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
		public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		public float xMin { get { return Math.Min(x, x + width); } }
		public float yMin { get { return Math.Min(y, y + height); } }
		public float xMax { get { return Math.Max(x, x + width); } }
		public float yMax { get { return Math.Max(y, y + height); } }

		public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
		public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }
		public bool Overlaps(Rect other) { return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax; }

		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public struct Bounds
	{
		Vector3 center_;
		Vector3 extents_;

		public Bounds(Vector3 center, Vector3 size) { center_ = center; extents_ = size * 0.5f; }

		public Vector3 center { get { return center_; } set { center_ = value; } }
		public Vector3 extents { get { return extents_; } set { extents_ = value; } }
		public Vector3 size { get { return extents_ * 2f; } set { extents_ = value * 0.5f; } }
		public Vector3 min { get { return center_ - extents_; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center_ + extents_; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents_ = (max - min) * 0.5f;
			center_ = min + extents_;
		}

		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
		public void Expand(float amount) { extents_ += new Vector3(amount, amount, amount) * 0.5f; }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		public Vector3 ClosestPoint(Vector3 point) { return Vector3.Max(min, Vector3.Min(max, point)); }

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

		public bool IntersectRay(Ray ray) { float d; return IntersectRay(ray, out d); }

		public static bool operator ==(Bounds a, Bounds b) { return a.center_ == b.center_ && a.extents_ == b.extents_; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public override bool Equals(object other) { return other is Bounds && this == (Bounds)other; }
		public override int GetHashCode() { return center_.GetHashCode() ^ (extents_.GetHashCode() << 2); }
		public override string ToString() { return "Center: " + center_ + ", Extents: " + extents_; }
	}

	public struct Ray
	{
		Vector3 origin_;
		Vector3 direction_;

		public Ray(Vector3 origin, Vector3 direction) { origin_ = origin; direction_ = direction.normalized; }

		public Vector3 origin { get { return origin_; } set { origin_ = value; } }
		public Vector3 direction { get { return direction_; } set { direction_ = value.normalized; } }

		public Vector3 GetPoint(float distance) { return origin_ + direction_ * distance; }

		public override string ToString() { return "Origin: " + origin_ + ", Dir: " + direction_; }
	}

	public struct Plane
	{
		Vector3 normal_;
		float distance_;

		public Plane(Vector3 inNormal, Vector3 inPoint) { normal_ = inNormal.normalized; distance_ = -Vector3.Dot(normal_, inPoint); }
		public Plane(Vector3 inNormal, float d) { normal_ = inNormal.normalized; distance_ = d; }

		public Vector3 normal { get { return normal_; } set { normal_ = value; } }
		public float distance { get { return distance_; } set { distance_ = value; } }

		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal_, point) + distance_; }
		public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normal_);
			float ndot = -Vector3.Dot(ray.origin, normal_) - distance_;
			if (Math.Abs(vdot) < 1E-09f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
