/*
 * Per block type data: atlas cells per side, an optional model mesh, transparency and the block
 * rule flags copied from the content row.
 */
using System.Collections.Generic;

namespace TelnoFen.VoxelEngine
{
	public class VoxelData
	{
		public Dictionary<byte, TextureUV> TexUVs = new Dictionary<byte, TextureUV>();
		/// <summary>
		/// Model mesh of a custom block; null draws a plain cube.
		/// </summary>
		public Mesh Mesh;
		public int ModelId;
		public int soundGroup;
		public bool transparent;

		public bool TorchRotation;
		public bool StairRotation;
		public bool Replaceble;
		public bool NotBuildOnGround;
		public bool NotBuildOnWallOrCeil;
		public bool ChangeWhenCovered;
		public bool NoCracks;

		public bool AnyFlag
		{
			get
			{
				return TorchRotation || StairRotation || Replaceble || NotBuildOnGround
					|| NotBuildOnWallOrCeil || ChangeWhenCovered || NoCracks;
			}
		}
	}
}
