/*
 * Vector3 helpers.
 */
using System.Globalization;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	/// <summary>
	/// Parses comma-separated coordinates into a Vector3 and tests whether two points lie within a
	/// distance, comparing squared lengths so no square root is needed.
	/// </summary>
	public static class Vector3Utils
	{
		/// <summary>
		/// Parses "x,y,z" (invariant culture, spaces allowed), e.g. "0, 40.5, 0".
		/// </summary>
		public static Vector3 Parse(string text)
		{
			// Parts after the third are ignored; fewer than three throws.
			string[] parts = text.Split(',');
			return new Vector3(
				float.Parse(parts[0], CultureInfo.InvariantCulture),
				float.Parse(parts[1], CultureInfo.InvariantCulture),
				float.Parse(parts[2], CultureInfo.InvariantCulture));
		}

		public static bool CheckIfWithinDistance(Vector3 a, Vector3 b, float distance)
		{
			float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
			// Equal distance counts as within: (0,0,0) to (3,4,0) gives 25 <= 5*5.
			return dx * dx + dy * dy + dz * dz <= distance * distance;
		}
	}
}
