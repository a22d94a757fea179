/*
 * World geometry, materials and the block tables of the voxel engine. Block data is looked up by
 * id; ids without an entry fall back to defaultVoxelData and to the default (box) builder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TelnoFen.MagicCraft.Content;
using TelnoFen.VoxelEngine.MapFile;
using UnityEngine;

namespace TelnoFen.VoxelEngine
{
	public class VoxelManagerSettings
	{
		public int ChunkSize = 16;
		/// <summary>
		/// Index of the last voxel along a chunk edge.
		/// </summary>
		public int ChunkWidth = 15;
		public float VoxelsChunkSize = 16;
		public float VoxelsChunkHalfSize = 8;
		/// <summary>
		/// Number of chunk levels in a column.
		/// </summary>
		public int LevelSizeY = 16;

		public Vector2 uvSize = new Vector2(0.0625f, 0.0625f);
		public bool useLight;
		public bool renderGraphics = true;
		public GameObject parent;
		public Material VoxelMaterial;
		public Material CloudMaterial;
		public Material CursorMaterial;
		public Material CursorDestroyMaterial;
		public Camera reaycastCamera;

		public VoxelMapFile mapFile;

		public VoxelData[] dataMap;
		public MeshBuilder[] meshBuilders;
		public MeshBuilder defaultMeshBuilders;
		public VoxelData defaultVoxelData = new VoxelData();
		/// <summary>
		/// Light colour of each light-source block.
		/// </summary>
		public Dictionary<ushort, Color32> LightSources = new Dictionary<ushort, Color32>();

		/// <summary>
		/// Returns the block's data, creating it when missing, and sets its transparency.
		/// </summary>
		public VoxelData GetVoxelData(ushort id, bool transparent)
		{
			VoxelData data = dataMap[id];
			if (data == null)
			{
				data = new VoxelData();
				dataMap[id] = data;
			}
			data.transparent = data.transparent || transparent;
			return data;
		}

		public void GetVoxelData(ushort id, out VoxelData data)
		{
			data = dataMap != null && id < dataMap.Length ? dataMap[id] : null;
			if (data == null)
			{
				data = defaultVoxelData;
			}
		}

		public void GetMeshData(ushort id, out VoxelData data, out MeshBuilder builder)
		{
			GetVoxelData(id, out data);
			builder = meshBuilders != null && id < meshBuilders.Length ? meshBuilders[id] : null;
			if (builder == null)
			{
				builder = defaultMeshBuilders;
			}
		}

		/// <summary>
		/// A builder that leaves gaps (stair, slab, model) makes its block transparent, so the
		/// faces behind it are kept.
		/// </summary>
		public void AddBuilder(ushort id, MeshBuilder builder)
		{
			meshBuilders[id] = builder;
			if (builder.transparent)
			{
				GetVoxelData(id, true);
			}
		}

		/// <summary>
		/// color is hex RRGGBB, with or without a leading '#'.
		/// </summary>
		public void AddLightSource(ushort id, string color)
		{
			uint rgb = uint.Parse(color.TrimStart('#'), NumberStyles.HexNumber);
			LightSources[id] = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 0);
		}

		/// <summary>
		/// Block rules from the content row's logic_flags: bit 0 torch rotation, 1 stair rotation,
		/// 2 replaceable, 4 not on ground, 5 not on wall or ceiling, 6 changes when covered, 7 no
		/// cracks (bit 3 is the hand's rotation flag).
		/// </summary>
		public void SetFlags(ushort id, VoxelsEntries entry)
		{
			VoxelData data = GetVoxelData(id, false);
			int flags = entry.logic_flags;
			data.TorchRotation = (flags & 1) != 0;
			data.StairRotation = (flags & 2) != 0;
			data.Replaceble = (flags & 4) != 0;
			data.NotBuildOnGround = (flags & 16) != 0;
			data.NotBuildOnWallOrCeil = (flags & 32) != 0;
			data.ChangeWhenCovered = (flags & 64) != 0;
			data.NoCracks = (flags & 128) != 0;
		}
	}
}
