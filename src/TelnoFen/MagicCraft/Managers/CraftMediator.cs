/*
 * Holds a square crafting grid and its result slot. CheckForRecipe runs after grid changes: it
 * trims the grid to the box around filled cells and encodes that box as a pattern string. It then
 * looks up the string's MD5 in craftManager.recipies, checks building and ingredient amounts, and
 * computes how many crafts fit. SetCraftResult publishes the match to resultCraftSlot and notifies
 * craftManager. TakeCraftResult consumes the cells recorded by the last check, reports the craft
 * and fills the target slot, so it depends on a fresh CheckForRecipe.
 */
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Models;
using TelnoFen.Utils;
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Managers
{
    public class CraftMediator
    {
        public CraftManager craftManager;        
        public CraftState craftState;
        public CraftSlotModel[][] craftSlots;
        public RecipeModel selectedRecipe;
        public int craftSlotsCount;
        public int sideSize;        
        public SlotModel resultCraftSlot = new SlotModel();        

        /// <summary>
        /// Number of whole crafts the grid's ingredients allow. It is set by CheckForRecipe and
        /// multiplies the shown result count.
        /// </summary>
        private int craftResultMultiplier_ = 1;
        /// <summary>
        /// Filled cells of the trimmed pattern in row-major order, matched index for index with
        /// recipe.recipeItems.
        /// </summary>
        private List<CraftSlotModel> tempCraftItems_;

        public CraftMediator(CraftManager craftManager, string buildingRef, BuildingModel buildingModel) {
            this.craftManager = craftManager;
            Building = buildingModel;
            // BuildingRef is kept only when a building model is given and is empty otherwise.
            BuildingRef = Building == null ? string.Empty : buildingRef;
            craftSlotsCount = buildingRef == "backpack_mediator" ? ContentMap.ClientSettings.backpackCraftSize : ContentMap.ClientSettings.workbenchCraftSize;
            // The side is the truncated square root, so 9 gives 3x3, while 8 gives 2x2 and drops
            // the leftover cells.
            sideSize = (int)System.Math.Sqrt(craftSlotsCount);
            craftSlots = new CraftSlotModel[sideSize][];
            int index = 0;
            for (int y = 0; y < sideSize; y++) {
                craftSlots[y] = new CraftSlotModel[sideSize];
                for (int x = 0; x < sideSize; x++) {
                    var slot = new CraftSlotModel();
                    slot.index = index;
                    // Names run in row-major order: in a 3x3 grid, cell x=1, y=2 is "c7".
                    slot.name = 'c' + index.ToString();
                    slot.x = x;
                    slot.y = y;
                    craftSlots[y][x] = slot;
                    index++;
                }
            }
        }

        public string BuildingRef { get; private set; }
        public BuildingModel Building { get; private set; }        

        public void SetCraftResult(RecipeModel recipe) {
            // Skips the notification when both the old and the new result are empty, so repeated
            // empty checks do not refire ResultCraftSlotChanged.
            if (selectedRecipe == null && recipe == null) {                
                return;
            }
            
            selectedRecipe = recipe;
            resultCraftSlot.artikul = recipe == null ? (ushort)0 : (ushort)recipe.artikulResultId;
            // Example: a recipe yielding 4 with multiplier 3 shows 12.
            resultCraftSlot.count = recipe == null ? 0 : recipe.artikulResultCount * craftResultMultiplier_;
            craftState = recipe == null ? CraftState.Initial : CraftState.CanCraft;
            craftManager.ResultCraftSlotChanged();
        }

        public void CheckForRecipe() {
            tempCraftItems_ = new List<CraftSlotModel>();
            // The first filled cell replaces these starting bounds.
            int minX = 100, minY = 100, maxX = 0, maxY = 0;
            bool allEmpty = true;
            for (int y = 0; y < sideSize; y++) {
                for (int x = 0; x < sideSize; x++) {
                    var item = craftSlots[y][x];
                    if (item.IsEmpty)
                        continue;
                    allEmpty = false;
                    minX = System.Math.Min(item.x, minX);
                    maxX = System.Math.Max(item.x, maxX);
                    minY = System.Math.Min(item.y, minY);
                    maxY = System.Math.Max(item.y, maxY);
                }
            }
            if (allEmpty) {
                SetCraftResult(null);
                return;
            }
            // Example: a 3x3 grid holding article 5 at (1,0) and (1,1) gives "|1|2|5/5/". The same
            // shape anywhere in the grid produces the same string, and empty cells inside the box
            // add "_/".
            string pattern = string.Format("|{0}|{1}|", 1 + maxX - minX, 1 + maxY - minY);
            for (int y = minY; y <= maxY; y++) {
                for (int x = minX; x <= maxX; x++) {
                    var item = craftSlots[y][x];
                    if (!item.IsEmpty) {
                        pattern += string.Format("{0}/", item.artikul);
                        tempCraftItems_.Add(item);
                    } else {
                        pattern += "_/";
                    }
                }
            }
            // Recipe keys must be MD5 hashes of this exact pattern format.
            var hash = Hashing.CreateMD5(pattern);
            if (!craftManager.recipies.ContainsKey(hash)) {
                SetCraftResult(null);
                return;
            }

            var recipe = craftManager.recipies[hash];
            // A recipe that is not handmade needs a building whose type is listed in
            // recipeBuildings.
            if (!recipe.isHandmade) {
                if (Building == null || Building != null && !recipe.recipeBuildings.Contains(Building.BuildingType)) {
                    SetCraftResult(null);
                    return;
                }
            }
            craftResultMultiplier_ = 1;
            // Requires recipeItems to list ingredients in the same row-major order as
            // tempCraftItems_, with no more entries than filled cells.
            for (int i = 0; i < recipe.recipeItems.Count; i++) {
                var recipeItem = recipe.recipeItems[i];
                var craftItem = tempCraftItems_[i];
                if (craftItem.artikul != recipeItem.artikulId || craftItem.count < recipeItem.artikulCount) {
                    SetCraftResult(null);
                    return;
                }
                // Example: cells holding 7 of 2 needed and 5 of 1 needed give min(3, 5) = 3
                // crafts.
                int multiplier = craftItem.count / recipeItem.artikulCount;
                craftResultMultiplier_ = i == 0 ? multiplier : System.Math.Min(craftResultMultiplier_, multiplier);
            }
            Log.Temp("craftResultMultiplier=" + craftResultMultiplier_);
            SetCraftResult(recipe);
        }
        
        public void TakeCraftResult(SlotModel slotTo) {
            // Requires a current match from CheckForRecipe.
            if (selectedRecipe == null || craftState != CraftState.CanCraft || tempCraftItems_ == null) {
                Log.Warning("сan't start craft");
                return;
            }
            // The target slot must be empty or already hold the product.
            if (!slotTo.IsEmpty && slotTo.artikul != selectedRecipe.artikulResultId) {
                return;
            }
            int stackableCount = ContentMap.Artikuls[selectedRecipe.artikulResultId].stack_size;
            if (!slotTo.IsEmpty) {
                stackableCount -= slotTo.count;
            }
            // Example: stack_size 64 with 60 already held and a yield of 4 leaves room for 1
            // craft. With 61 held, the room is 3, which allows 0 crafts, so nothing is taken.
            int maxMultiplier = stackableCount / selectedRecipe.artikulResultCount;
            if (maxMultiplier < 1) {
                return;
            }
            var multiplier = System.Math.Min(craftResultMultiplier_, maxMultiplier);
            for (int i = 0; i < selectedRecipe.recipeItems.Count; i++) {
                var recipeItem = selectedRecipe.recipeItems[i];
                var craftItem = tempCraftItems_[i];
                if (craftItem.artikul == recipeItem.artikulId || craftItem.count >= recipeItem.artikulCount * multiplier) {
                    // Takes artikulCount times multiplier from each matched cell and clears the
                    // cell's article at zero.
                    craftItem.count -= recipeItem.artikulCount * multiplier;
                    if (craftItem.count == 0) {
                        craftItem.artikul = 0;
                    }
                } else {
                    Log.Warning("сraftItem mismatch with recipeItem");
                    return;
                }
            }
            // Sends the total product count and the number of crafts before slotTo is updated
            // locally.
            craftManager.GetInstantCraftResult(selectedRecipe.recipeId, selectedRecipe.artikulResultId, selectedRecipe.artikulResultCount * multiplier, multiplier, slotTo, BuildingRef);
            craftState = CraftState.Initial;
            slotTo.artikul = (ushort)selectedRecipe.artikulResultId;
            slotTo.count += selectedRecipe.artikulResultCount * multiplier;
            // Clears the result without re-checking the grid, so leftovers show a new result only
            // after CheckForRecipe runs again.
            SetCraftResult(null);
        }

    }
}
