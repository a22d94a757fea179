/*
 * Builds two crossed diagonal planes through the voxel and draws each from both sides, giving four
 * quads, which matches MaxQuadPerVoxel. All quads share colors[6] and the side 0 tile. The top
 * edge sits at height 0.96875, with the tile cropped to match. Because BuildMesh is overridden,
 * the sides flags set by the inherited Build are ignored.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class CrossBuilder : AdjustableBuilder
	{
		public CrossBuilder(Vector2 uvSize)
			: base(uvSize)
		{
			height = 0.96875f;
		}
		public override int MaxQuadPerVoxel(VoxelData data)
		{
			return 4;
		}

		protected override void BuildMesh(BoxData boxData)
		{
			//corners
			var col = boxData.colors[6];
			var texUV = boxData.voxelData.TexUVs[0];

			// The two quads of each plane use the same corners in reverse order, so one faces each
			// way.
			var quad = GetQuad(col, texUV);
			quad.uv[0].y -= uvSize.y * (1 - height);
			quad.uv[1].y -= uvSize.y * (1 - height);
			quad.vertices[0] = LeftTopBack;
			quad.vertices[1] = RightTopFront;
			quad.vertices[2] = RightBottomFront;
			quad.vertices[3] = LeftBottomBack;
			quad.normal = new Vector3(-1,0, 1);
			BuildQuad(boxData, quad);

			quad = GetQuad(col, texUV);
			quad.uv[0].y -= uvSize.y * (1 - height);
			quad.uv[1].y -= uvSize.y * (1 - height);
			quad.vertices[0] = RightTopFront;
			quad.vertices[1] = LeftTopBack;
			quad.vertices[2] = LeftBottomBack;
			quad.vertices[3] = RightBottomFront;
			quad.normal = new Vector3(1, 0, -1);
			BuildQuad(boxData, quad);

			//corners
			quad = GetQuad(col, texUV);
			quad.uv[0].y -= uvSize.y * (1 - height);
			quad.uv[1].y -= uvSize.y * (1 - height);
			quad.vertices[0] = RightTopBack;
			quad.vertices[1] = LeftTopFront;
			quad.vertices[2] = LeftBottomFront;
			quad.vertices[3] = RightBottomBack;
			quad.normal = new Vector3(-1, 0, -1);
			BuildQuad(boxData, quad);
			
			quad = GetQuad(col, texUV);
			quad.uv[0].y -= uvSize.y * (1 - height);
			quad.uv[1].y -= uvSize.y * (1 - height);
			quad.vertices[0] = LeftTopFront;
			quad.vertices[1] = RightTopBack;
			quad.vertices[2] = RightBottomBack;
			quad.vertices[3] = LeftBottomFront;
			quad.normal = new Vector3(1, 0, 1);
			BuildQuad(boxData, quad);
		}

		/// <summary>
		/// Every quad uses side 0 for flip and rotation, matching the side 0 tile it was given.
		/// </summary>
		protected void BuildQuad(BoxData boxData, QuadData quad)
		{
			ApplyTextureFlipRotation(boxData, quad, 0);
			QuadBuilder.PushQuad(boxData, quad);
		}

		protected QuadData GetQuad(Color col, TextureUV texUV)
		{
			var quad = QuadDataPool.Get();
			quad.SetColors(col);
			CalcUVOffset(quad.uv, texUV);
			return quad;
		}
	}
}
