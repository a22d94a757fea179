/*
 * Holds the recipes, keyed by the MD5 of their trimmed pattern string, and one craft mediator per
 * craft grid: the backpack grid and each placed building. Mediators report through this class:
 * result changes, instant crafts and items dropped out of a grid are raised as events for the
 * craft views and the server link.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Models;
using TelnoFen.Utils;

namespace TelnoFen.MagicCraft.Managers
{
    public class CraftManager : Singleton
    {
        private const string BackpackMediator = "backpack_mediator";

        public CraftMediator currentMediator;

        /// <summary>
        /// Keyed by Hashing.CreateMD5 of the pattern string that CraftMediator.CheckForRecipe
        /// builds: "|w|h|" and then "{artikul}/" or "_/" per cell, row by row.
        /// </summary>
        public Dictionary<string, RecipeModel> recipies = new Dictionary<string, RecipeModel>();

        private readonly Dictionary<string, CraftMediator> mediators_ = new Dictionary<string, CraftMediator>();

        public event EventHandler<EventArgs> OnResultCraftSlotChanged;
        public event EventHandler<CraftGetResultArgs> OnCraftGetResult;
        public event EventHandler<DropItemToLootArgs> OnCraftDropItem;

        public override void OnDataLoaded()
        {
            recipies = new Dictionary<string, RecipeModel>();
            mediators_.Clear();
            currentMediator = null;

            var models = new Dictionary<int, RecipeModel>();
            foreach (var entry in ContentMap.Recipes.Values)
            {
                var model = new RecipeModel();
                model.recipeId = entry.id;
                model.artikulResultId = entry.artikul_id;
                model.artikulResultCount = entry.artikul_cnt;
                model.isHandmade = entry.handmade == 1;
                model.visibleAtOnce = entry.visible == 1;
                model.sortValue = entry.sort_val;
                RecipeGroupsEntries group;
                if (ContentMap.RecipeGroups.TryGetValue(entry.group_id, out group))
                {
                    model.groupSortValue = group.sort_val;
                }
                models[entry.id] = model;
            }

            RecipeModel owner;
            foreach (var item in ContentMap.RecipeItems.Values)
            {
                if (models.TryGetValue(item.recipe_id, out owner))
                {
                    owner.recipeItems.Add(new RecipeItemModel(item));
                }
            }

            foreach (var building in ContentMap.RecipeBuildings.Values)
            {
                if (models.TryGetValue(building.recipe_id, out owner))
                {
                    owner.recipeBuildings.Add(building.building_id);
                }
            }

            foreach (var model in models.Values)
            {
                if (model.recipeItems.Count == 0)
                {
                    continue;
                }
                // Row-major order, the order in which CheckForRecipe meets the filled cells.
                model.recipeItems.Sort((a, b) => a.y != b.y ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x));
                recipies[Hashing.CreateMD5(BuildPattern(model.recipeItems))] = model;
            }
        }

        /// <summary>
        /// The same string CheckForRecipe builds from a grid: the box around the items, then each
        /// cell of the box row by row.
        /// </summary>
        private static string BuildPattern(List<RecipeItemModel> items)
        {
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            var cells = new Dictionary<long, int>();
            foreach (var item in items)
            {
                minX = Math.Min(minX, item.x);
                maxX = Math.Max(maxX, item.x);
                minY = Math.Min(minY, item.y);
                maxY = Math.Max(maxY, item.y);
                cells[((long)item.y << 32) | (uint)item.x] = item.artikulId;
            }

            var pattern = new StringBuilder(string.Format("|{0}|{1}|", 1 + maxX - minX, 1 + maxY - minY));
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    int artikul;
                    if (cells.TryGetValue(((long)y << 32) | (uint)x, out artikul))
                    {
                        pattern.AppendFormat("{0}/", artikul);
                    }
                    else
                    {
                        pattern.Append("_/");
                    }
                }
            }
            return pattern.ToString();
        }

        /// <summary>
        /// Makes the grid of the backpack or of one placed building current, creating it on first
        /// use. A building grid keeps its model, which decides the recipes it can make.
        /// </summary>
        public void SelectMediator(string buildingRef)
        {
            CraftMediator mediator;
            if (!mediators_.TryGetValue(buildingRef, out mediator))
            {
                BuildingModel building = null;
                BuildingsManager buildingsManager;
                if (buildingRef != BackpackMediator && SingletonManager.TryGet(out buildingsManager))
                {
                    buildingsManager.buildings.TryGetValue(buildingRef, out building);
                }
                mediator = new CraftMediator(this, buildingRef, building);
                mediators_[buildingRef] = mediator;
            }
            currentMediator = mediator;
        }

        public void ResultCraftSlotChanged()
        {
            OnResultCraftSlotChanged?.Invoke(this, EventArgs.Empty);
        }

        public void GetInstantCraftResult(int recipeId, int articulId, int count, int craftCount, SlotModel slotTo, string buildingRef)
        {
            OnCraftGetResult?.Invoke(this, new CraftGetResultArgs(recipeId, articulId, count, craftCount, slotTo.name, buildingRef));
        }

        public void DropCraftItemToLoot(ushort artikul, int count)
        {
            string buildingRef = currentMediator == null ? string.Empty : currentMediator.BuildingRef;
            OnCraftDropItem?.Invoke(this, new DropItemToLootArgs(artikul, count, default, buildingRef, true, true));
        }

        /// <summary>
        /// Empties the current grid and drops what it held as loot, one drop per filled cell.
        /// </summary>
        public void DropCraftConsumables()
        {
            if (currentMediator == null)
            {
                return;
            }

            var consumables = new List<CraftConsumable>();
            foreach (var row in currentMediator.craftSlots)
            {
                foreach (var slot in row)
                {
                    if (!slot.IsEmpty)
                    {
                        consumables.Add(new CraftConsumable(slot.artikul, slot.count));
                        slot.artikul = 0;
                        slot.count = 0;
                    }
                }
            }

            foreach (var consumable in consumables)
            {
                DropCraftItemToLoot((ushort)consumable.ArtikulId, consumable.Count);
            }

            currentMediator.CheckForRecipe();
        }
    }
}
