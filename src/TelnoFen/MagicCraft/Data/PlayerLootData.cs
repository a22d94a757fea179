/*
 * Tracks loot items by loot id, each with an artikul, a count and a world position. Adding an item
 * replaces any item with the same id. Moving acts only when the stored artikul matches the
 * caller's, and removing only when both the artikul and the count match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelnoFen.MagicCraft.Data
{
    public class PlayerLootItem
    {
        public PlayerLootItem(int lootId, ushort artikulId, int count, Vector3 position)
        {
            this.lootId = lootId;
            this.artikulId = artikulId;
            this.position = position;
            this.count = count;
        }

        public int lootId;
        public ushort artikulId;
        public int count;
        public Vector3 position;
    }

    public class PlayerLootData
    {
        public Dictionary<int, PlayerLootItem> lootItems = new Dictionary<int, PlayerLootItem>();

        public void AddLoot(int lootId, ushort artikul, int count, Vector3 position)
        {
            // Assigning through the indexer means that adding an existing lootId replaces the old
            // item instead of throwing.
            lootItems[lootId] = new PlayerLootItem(lootId, artikul, count, position);
        }

        public void MoveLoot(int lootId, ushort artikul, Vector3 position)
        {
            PlayerLootItem data;
            // TryGetValue leaves data null for an unknown id, and the null check below turns that
            // into a silent no-op.
            lootItems.TryGetValue(lootId, out data);
            if (data != null)
            {
                if (data.artikulId == artikul)
                {
                    data.position = position;
                }
            }
        }

        /// <summary>
        /// Removes only a whole stack. If loot 7 holds 5 of an artikul, RemoveLoot(7, artikul, 3)
        /// returns false and leaves the item untouched, while a count of 5 removes it and returns
        /// true.
        /// </summary>
        public bool RemoveLoot(int lootId, ushort artikul, int count)
        {
            PlayerLootItem data;
            lootItems.TryGetValue(lootId, out data);
            if (data != null)
            {
                if (data.artikulId == artikul && data.count == count)
                {
                    lootItems.Remove(lootId);
                    return true;
                }
            }

            return false;
        }
    }
}
