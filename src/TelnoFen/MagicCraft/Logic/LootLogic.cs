/*
 * Static loot helpers. One maps a voxel value to the article it drops through the voxel content
 * table. The other flattens a loot dictionary into an array of its values.
 */
using Interlace.Amf;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Data;
using TelnoFen.MagicCraft.Models;
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Logic
{
    public static class LootLogic
    {
        public static ushort GetLootArtikul(ushort voxelValue) {
            // The drop id is narrowed to ushort, so the content value must fit that range.
            return (ushort)ContentMap.Voxels[voxelValue].drop_artikul_id;
        }

        public static PlayerLootItem[] LootToArray(Dictionary<int, PlayerLootItem> dic) {
            var tempList = new List<PlayerLootItem>();
            // The array follows the dictionary's enumeration order, not key order.
            foreach (var entry in dic) {
                tempList.Add(entry.Value);
            }
            return tempList.ToArray();
        }
    }
}
