/*
 * An AdjustableBuilder slab only 0.03125 of a block tall.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class CarpetBuilder : AdjustableBuilder
	{
		public CarpetBuilder(Vector2 uvSize)
			: base(uvSize)
		{
			height = (1-0.96875f);
		}
	}
}
