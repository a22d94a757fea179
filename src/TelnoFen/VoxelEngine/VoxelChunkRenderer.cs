/*
 * Turns one chunk into meshes. Render (any thread) builds every non-air voxel with its block's
 * builder, culling faces against opaque neighbours and colouring each face with the light of the
 * cell it looks into; Flush (main thread) puts the meshes into the chunk's views.
 */
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class VoxelChunkRenderer
	{
		/// <summary>
		/// Light read from an empty chunk, which holds nothing but open sky.
		/// </summary>
		internal static readonly Color32 SkyLight = new Color32(0, 0, 0, 255);

		private readonly MultiPoolMeshHolder holder_;
		private readonly VoxelWrap voxel_ = new VoxelWrap();
		private readonly VoxelWrap neighbour_ = new VoxelWrap();
		private VoxelChunk chunk_;

		public VoxelChunkRenderer()
		{
			holder_ = new MultiPoolMeshHolder();
		}

		public void Assign(VoxelChunk chunk)
		{
			chunk_ = chunk;
		}

		public void Render()
		{
			VoxelManagerSettings settings = chunk_.settings;
			for (int i = 0; i < 4096; i++)
			{
				chunk_.GetVoxel(i, voxel_);
				ushort value = voxel_.Value;
				if (value == 0)
				{
					continue;
				}
				VoxelData data;
				MeshBuilder builder;
				settings.GetMeshData(value, out data, out builder);
				if (builder == null)
				{
					continue;
				}
				VoxelKey key = VoxelMath.IndexToKeyHex(i);
				BoxData box = BoxDataPool.Get();
				box.Clear();
				box.meshHolder = holder_;
				box.voxelData = data;
				box.SetOffset(key.x, key.y, key.z);
				for (byte side = 0; side < 6; side++)
				{
					chunk_.GetNeighbour(neighbour_, key.x, key.y, key.z, side);
					box.sides[side] = neighbour_.Transparency;
					box.colors[side] = ToColor(LightOf(neighbour_));
				}
				box.colors[6] = ToColor(voxel_.light);
				box.rotation = voxel_.Rotation;
				if (box.rotation != 0)
				{
					box.TryRotate();
				}
				builder.BuildByData(box);
				BoxDataPool.Release(box);
			}
			holder_.CloseBuffer();
		}

		public void Flush()
		{
			chunk_.ClearView(true);
			for (int i = 0; i < holder_.meshes.Count; i++)
			{
				VoxelChunkView view = chunk_.AddView();
				holder_.meshes[i].FlushToUnity(view.Mesh);
			}
		}

		public void Release()
		{
			holder_.Release();
			chunk_ = null;
		}

		/// <summary>
		/// The light of the cell a wrap points at; a cell of an empty chunk is open sky.
		/// </summary>
		internal static Color32 LightOf(VoxelWrap wrap)
		{
			return wrap.parent != null && wrap.parent.Empty ? SkyLight : wrap.light;
		}

		private static Color ToColor(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}
}
