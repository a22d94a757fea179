/*
 * The loot lying on the island. SpawnInitialLootItems shows the loot the server listed
 * (SlotManager.loot); SpawnLoot puts a new item into the world under a new loot id (a broken
 * block's drop, an item dropped from a slot or the craft grid, a server's spawn) and reports it.
 * Every frame loot whose block underneath is gone falls to the next block and reports its new
 * place (MoveLoot), and loot the player walks up to goes into the panel or backpack when a slot
 * there has room for it (TakeLoot). LootStatusChanged carries these events to the server side.
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.MagicCraft
{
	public class LootManager
	{
		/// <summary>
		/// Distance from the middle of the player's body within which loot is taken.
		/// </summary>
		private const float takeDistance_ = 1.5f;
		private const float fallSpeed_ = 5f;
		/// <summary>
		/// How far below loot the block it rests on is looked for: a little more than half a block,
		/// as loot rests at the middle of the cell above that block.
		/// </summary>
		private const float restHeight_ = 0.51f;
		private const float viewScale_ = 0.3f;

		private readonly List<LootItem> items_ = new List<LootItem>();
		private readonly SlotManager slotManager_;
		private readonly VoxelManager voxelManager_;
		private readonly PlayerManager playerManager_;
		private readonly VoxelWrap wrap_ = new VoxelWrap();
		private int nextId_ = 1;

		public event EventHandler<LootEventArgs> LootStatusChanged;

		public LootManager()
		{
			SingletonManager.Get(out slotManager_);
			SingletonManager.Get(out voxelManager_);
			SingletonManager.TryGet(out playerManager_);
			SingletonManager.Get<UnityEvent>().Subscribe(UnityEventType.Update, Update);
		}

		/// <summary>
		/// Replaces the loot shown with the server's list.
		/// </summary>
		public void SpawnInitialLootItems()
		{
			foreach (var item in items_)
				UnityEngine.Object.Destroy(item.GameObject);
			items_.Clear();

			if (slotManager_.loot == null)
				return;
			foreach (var item in slotManager_.loot)
			{
				nextId_ = Math.Max(nextId_, item.Id + 1);
				Show(item);
			}
		}

		public void SpawnLoot(ushort artikulId, Vector3 position, string fromRef, VoxelKey? sourceVoxelGlobalKey, int count = 1,
			bool spawnFromCraft = false, bool spawnForUnet = false)
		{
			var item = new LootItem(artikulId, position, nextId_++);
			item.count = count;
			item.idFrom = fromRef;
			item.sourceVoxelGlobalKey = sourceVoxelGlobalKey;
			item.spawnFromCraft = spawnFromCraft;
			item.spawnForUnet = spawnForUnet;
			Show(item);

			Report(LootEventType.SpawnLoot, item);

			// A block that drops nothing is still reported, so that its removal reaches the server,
			// but leaves nothing behind.
			if (artikulId == 0)
			{
				items_.Remove(item);
				UnityEngine.Object.Destroy(item.GameObject);
			}
		}

		private void Show(LootItem item)
		{
			item.GameObject = new GameObject("Loot " + item.Id);
			item.GameObject.transform.position = item.position;
			ArtikulsEntries artikul;
			ContentMap.Artikuls.TryGetValue(item.articulId, out artikul);
			if (artikul != null)
				new ArtikulItemView(item.GameObject.transform, artikul, 0f, viewScale_);
			items_.Add(item);
		}

		private void Update()
		{
			Vector3? player = null;
			if (playerManager_ != null && playerManager_.PlayerActor != null && playerManager_.PlayerActor.GameObject != null)
				player = playerManager_.PlayerActor.GameObject.transform.position + Vector3.up * 0.9f;

			foreach (var item in items_.ToArray())
			{
				Fall(item);

				if (player.HasValue && Vector3.Distance(player.Value, item.position) <= takeDistance_
					&& slotManager_.HasAvalibleSlot(SlotModel.PANEL, SlotModel.BACKPACK, item.articulId, item.count))
				{
					Report(LootEventType.TakeLoot, item);
					items_.Remove(item);
					UnityEngine.Object.Destroy(item.GameObject);
				}
			}
		}

		/// <summary>
		/// Loot rests half a block above the block under it. Without that block it falls through
		/// loaded empty space until it meets one, then reports where it came to rest.
		/// </summary>
		private void Fall(LootItem item)
		{
			// Loot inside a loaded block (a drop aimed into the ground or a wall) comes up onto it.
			if (!IsFree(item.position.y, item.position) && wrap_.byteArray != null)
			{
				item.position.y = Mathf.Floor(item.position.y) + 1.5f;
				item.GameObject.transform.position = item.position;
				Report(LootEventType.MoveLoot, item);
				return;
			}
			if (!IsFree(item.position.y - restHeight_, item.position))
				return;

			Vector3 position = item.position;
			position.y -= fallSpeed_ * Time.deltaTime;
			float below = position.y - restHeight_;
			if (!IsFree(below, position))
			{
				position.y = Mathf.Floor(below) + 1.5f;
				item.position = position;
				item.GameObject.transform.position = position;
				Report(LootEventType.MoveLoot, item);
				return;
			}
			item.position = position;
			item.GameObject.transform.position = position;
		}

		/// <summary>
		/// True for a loaded empty or see-through cell at height y under the position.
		/// </summary>
		private bool IsFree(float y, Vector3 position)
		{
			voxelManager_.GetVoxel(wrap_, new VoxelKey(new Vector3(position.x, y, position.z)));
			if (wrap_.byteArray == null)
				return false;
			if (wrap_.Value == 0)
				return true;
			VoxelData data;
			voxelManager_.Settings.GetVoxelData(wrap_.Value, out data);
			return data.transparent;
		}

		private void Report(LootEventType type, LootItem item)
		{
			if (LootStatusChanged != null)
				LootStatusChanged(this, new LootEventArgs(type) { loot = item, itemPosition = item.position });
		}
	}
}
