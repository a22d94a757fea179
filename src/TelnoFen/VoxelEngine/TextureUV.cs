/*
 * One atlas cell: the lower-left corner in 0..1 UV space and the flip/rotate permissions decoded
 * from the texture row's flags (bit 0 FlipX, bit 1 FlipY, bit 2 Rotate).
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public struct TextureUV
	{
		public Vector2 uv;
		public bool FlipX;
		public bool FlipY;
		public bool Rotate;

		public TextureUV(Vector2 uv, int flags)
		{
			this.uv = uv;
			FlipX = (flags & 1) != 0;
			FlipY = (flags & 2) != 0;
			Rotate = (flags & 4) != 0;
		}
	}
}
