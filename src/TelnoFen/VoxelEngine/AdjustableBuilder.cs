/*
 * Builds a box whose top face sits at a fraction of the full height. The four top corners are
 * overridden to scale the Y of offsetY2_ by height, while the bottom corners and face layout come
 * from BoxBuilder. BuildBoxQuad then trims the side-face UVs so the texture is cropped to the same
 * fraction rather than squeezed.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class AdjustableBuilder : BoxBuilder
	{

		/// <summary>
		/// Fraction of the unit cube at which the top face sits; 0.5 puts the top corners at y =
		/// 0.5.
		/// </summary>
		public float height = 0.5f;

		public AdjustableBuilder(Vector2 uvSize)
			: base(uvSize)
		{
			transparent = true;
		}

		#region Vertexes

		protected override Vector3 LeftTopBack { get { return new Vector3(offsetX_, offsetY2_ * height, offsetZ_); } }
		protected override Vector3 LeftTopFront { get { return new Vector3(offsetX_, offsetY2_ * height, offsetZ2_); } }
		protected override Vector3 RightTopBack { get { return new Vector3(offsetX2_, offsetY2_ * height, offsetZ_); } }
		protected override Vector3 RightTopFront { get { return new Vector3(offsetX2_, offsetY2_ * height, offsetZ2_); } }
		#endregion

		protected override void Build(BoxData boxData)
		{
			// Side 2 (normal +Y in normalesBySide_) is forced on so the lowered top face is always
			// emitted, whatever flag the caller set for it, before the shared per-side loop runs.
			boxData.sides[2] = true;
			BuildMesh(boxData);
		}

		protected override void BuildBoxQuad(BoxData boxData, byte side)
		{
			var quad = QuadDataPool.Get();
			quad.mainColor = boxData.colors[side];

			switch (side)
			{
				case 3:
					quad.vertices[0] = RightBottomFront;
					quad.vertices[1] = RightBottomBack;
					quad.vertices[2] = LeftBottomBack;
					quad.vertices[3] = LeftBottomFront;
					break;
				case 1:
					quad.vertices[0] = LeftTopBack;
					quad.vertices[1] = LeftTopFront;
					quad.vertices[2] = LeftBottomFront;
					quad.vertices[3] = LeftBottomBack;
					break;
				case 4:
					quad.vertices[0] = LeftTopFront;
					quad.vertices[1] = RightTopFront;
					quad.vertices[2] = RightBottomFront;
					quad.vertices[3] = LeftBottomFront;
					break;
				case 5:
					quad.vertices[0] = RightTopBack;
					quad.vertices[1] = LeftTopBack;
					quad.vertices[2] = LeftBottomBack;
					quad.vertices[3] = RightBottomBack;
					break;
				case 0:
					quad.vertices[0] = RightTopFront;
					quad.vertices[1] = RightTopBack;
					quad.vertices[2] = RightBottomBack;
					quad.vertices[3] = RightBottomFront;
					break;
				case 2:
					quad.vertices[0] = LeftTopBack;
					quad.vertices[1] = RightTopBack;
					quad.vertices[2] = RightTopFront;
					quad.vertices[3] = LeftTopFront;
					break;
			}

			quad.SetColors(quad.mainColor);
			quad.normal = normalesBySide_[side];

			var texUV = boxData.voxelData.TexUVs[side];
			CalcUVOffset(quad.uv, texUV);
			switch (side)
			{
				case 0:
				case 1:
				case 4:
				case 5:
					// uv[0] and uv[1] are the top edge of the tile and pair with vertices 0 and 1,
					// which are the top corners of each side face. Lowering them by the missing
					// height crops the texture; for example, uvSize.y 0.0625 and height 0.5 lower
					// them by 0.03125. This runs before ApplyTextureFlipRotation, so flipping acts
					// on the cropped coordinates.
					quad.uv[0].y -= uvSize.y * (1-height);
					quad.uv[1].y -= uvSize.y * (1 - height);
					break;
			}

			ApplyTextureFlipRotation(boxData, quad, side);

			QuadBuilder.PushQuad(boxData, quad);
		}
	}
}
