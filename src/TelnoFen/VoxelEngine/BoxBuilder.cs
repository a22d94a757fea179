/*
 * Turns one voxel into unit-cube quads, one for each side whose flag in boxData.sides is set.
 * Corner properties are virtual so subclasses can move vertices, and BuildMesh and BuildBoxQuad
 * are virtual so subclasses can change which faces are made and how. Each quad is taken from
 * QuadDataPool and filled with corners, colour, normal and tile UVs. It is then adjusted by
 * ApplyTextureFlipRotation and handed to QuadBuilder.PushQuad.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class BoxBuilder : MeshBuilder
	{
		/// <summary>
		/// Lower and upper bounds of the cube on each axis; the corner properties combine them into
		/// a cube from 0 to 1 in local space.
		/// </summary>
		protected int offsetX_ = 0;
		protected int offsetY_ = 0;
		protected int offsetZ_ = 0;

		protected int offsetX2_ = 1;
		protected int offsetY2_ = 1;
		protected int offsetZ2_ = 1;

		/// <summary>
		/// Face normal for each side index: 0 is +X, 1 is -X, 2 is +Y, 3 is -Y, 4 is +Z and 5 is
		/// -Z. The switch in BuildBoxQuad lays out the matching face for each index.
		/// </summary>
		protected readonly Vector3[] normalesBySide_ = new[]{
			new Vector3( 1, 0, 0),
			new Vector3(-1, 0, 0),
			new Vector3( 0, 1, 0),
			new Vector3( 0,-1, 0),
			new Vector3( 0, 0, 1),
			new Vector3( 0, 0,-1)
		};

		public BoxBuilder(Vector2 uvSize)
			: base(uvSize)
		{
		}

		#region Vertexes

		protected virtual Vector3 LeftBottomBack { get { return new Vector3(offsetX_, offsetY_, offsetZ_); } }
		protected virtual Vector3 LeftBottomFront { get { return new Vector3(offsetX_, offsetY_, offsetZ2_); } }
		protected virtual Vector3 LeftTopBack { get { return new Vector3(offsetX_, offsetY2_, offsetZ_); } }
		protected virtual Vector3 LeftTopFront { get { return new Vector3(offsetX_, offsetY2_, offsetZ2_); } }
		protected virtual Vector3 RightBottomBack { get { return new Vector3(offsetX2_, offsetY_, offsetZ_); } }
		protected virtual Vector3 RightBottomFront { get { return new Vector3(offsetX2_, offsetY_, offsetZ2_); } }
		protected virtual Vector3 RightTopBack { get { return new Vector3(offsetX2_, offsetY2_, offsetZ_); } }
		protected virtual Vector3 RightTopFront { get { return new Vector3(offsetX2_, offsetY2_, offsetZ2_); } }
		#endregion

		#region Methods

		protected override void Build(BoxData boxData)
		{
			BuildMesh(boxData);
		}

		protected virtual void BuildMesh(BoxData boxData)
		{
			for (byte i = 0; i < 6; i++)
			{

				if (boxData.sides[i])
				{
					BuildBoxQuad(boxData, i);
				}
			}
		}

		protected void CalcUVOffset(Vector2[] uvs, TextureUV textureUV)
		{
			CalcUVOffset(uvs, textureUV.uv);
		}

		/// <summary>
		/// Fills the four UVs of one uvSize tile whose lower-left corner is at offest, in the order
		/// top-right, top-left, bottom-left, bottom-right. For example, offest (0.25, 0.5) with
		/// uvSize (0.0625, 0.0625) gives (0.3125, 0.5625), (0.25, 0.5625), (0.25, 0.5) and (0.3125,
		/// 0.5).
		/// </summary>
		protected void CalcUVOffset(Vector2[] uvs, Vector2 offest)
		{
			uvs[0] = new Vector2(offest.x + uvSize.x, offest.y + uvSize.y);
			uvs[1] = new Vector2(offest.x, offest.y + uvSize.y);
			uvs[2] = new Vector2(offest.x, offest.y);
			uvs[3] = new Vector2(offest.x + uvSize.x, offest.y);
		}

		protected virtual void BuildBoxQuad(BoxData boxData, byte side)
		{
			var quad = QuadDataPool.Get();
			quad.mainColor = boxData.colors[side];

			// Each face lists its corners so that vertices 0 and 1 line up with the top UVs. On
			// the four side faces those are the top corners, and the derived builders rely on this
			// when they trim UVs.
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

			CalcUVOffset(quad.uv, boxData.voxelData.TexUVs[side]);
			// Flip and rotation run after the base UVs are written, so they act on the final tile
			// coordinates.
			ApplyTextureFlipRotation(boxData, quad, side);

			QuadBuilder.PushQuad(boxData, quad);
		}
		#endregion
	}
}
