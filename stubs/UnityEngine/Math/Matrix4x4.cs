// Stand-in for Unity's Matrix4x4 (mRC = row R, column C).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00;
		public float m11;
		public float m22;
		public float m33;

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }
	}
}
