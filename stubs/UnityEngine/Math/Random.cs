// Stand-in for Unity's Random: a seeded System.Random behind Unity's names (int Range excludes max,
// float Range includes it).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random random_ = new System.Random();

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
	}
}
