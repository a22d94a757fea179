// Stand-in for Unity's Random: a seeded System.Random behind Unity's names (int Range excludes max,
// float Range includes it).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random random_ = new System.Random();

		public static void InitState(int seed) { random_ = new System.Random(seed); }

		public static float value { get { return (float)random_.NextDouble(); } }

		public static int Range(int min, int max) { return max <= min ? min : random_.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = insideUnitSphere;
				}
				while (v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do
				{
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
