/*
 * One loot item lying on the island: its artikul, count and loot id, where it came from (a slot
 * or building ref, a broken voxel, the craft grid, a server spawn), and its scene object once
 * LootManager has spawned it.
 */
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class LootItem
	{
		public ushort articulId;
		public int count = 1;
		public string idFrom;
		public bool spawnFromCraft;
		public bool spawnForUnet;
		public VoxelKey? sourceVoxelGlobalKey;
		public Vector3 position;

		public LootItem(ushort articulId, Vector3 position, int id)
		{
			this.articulId = articulId;
			this.position = position;
			Id = id;
		}

		public int Id { get; private set; }
		public GameObject GameObject { get; internal set; }
	}
}
