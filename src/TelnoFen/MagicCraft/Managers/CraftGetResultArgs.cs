/*
 * Event arguments for one craft. They carry the recipe, the product article, the total product
 * count, the number of crafts, the target slot id and the building reference, all fixed at
 * construction.
 */
using System;

namespace TelnoFen.MagicCraft.Managers
{
    public class CraftGetResultArgs : EventArgs
    {
        public CraftGetResultArgs(int recipeId, int articulId, int count, int craftCount, string slotId, string buildingRef) {
            RecipeId = recipeId;
            ArticulId = articulId;
            Count = count;
            CraftCount = craftCount;
            SlotId = slotId;
            BuildingRef = buildingRef;
        }

        public int RecipeId { get; private set; }

        public int ArticulId { get; private set; }

        public int Count { get; private set; }

        public int CraftCount { get; private set; }

        public string SlotId { get; private set; }

        public string BuildingRef { get; private set; }
    }
}
