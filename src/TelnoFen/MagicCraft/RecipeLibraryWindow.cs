/*
 * Builds the recipe library window once, in the constructor. It creates an empty square grid of
 * ingredient cells sized from the workbench craft size. It then adds one button per recipe marked
 * visibleAtOnce, ordered by group and then by sort value. Clicking a button fills the grid with
 * that recipe's ingredients and shows the building it requires. The grid cells call back into
 * UpdateSelectedItemDescription when they are selected or deselected.
 */
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Infrastructure;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Models;
using TelnoFen.Utils;
using System;
using System.Collections.Generic;

namespace TelnoFen.MagicCraft
{
    public class RecipeLibraryWindow : GameWindow
    {
        CraftManager craftManager_;

        protected NGUIManager nguiManager_;
        protected PrefabsManager prefabsManager_;

        private RecipeLibraryHierarchy windowHierarchy_;

        public List<RecipeLibraryButtonHierarchy> recipeButtons = new List<RecipeLibraryButtonHierarchy>();

        public List<RecipeLibraryUISlot> recipeSlots = new List<RecipeLibraryUISlot>();

        public RecipeLibraryWindow()
            : base(true, true)
        {
            SingletonManager.Get(out craftManager_);

            SingletonManager.Get(out nguiManager_);
            SingletonManager.Get(out prefabsManager_);

            windowHierarchy_ = prefabsManager_.InstantiateNGUIIn<RecipeLibraryHierarchy>(
                PrefabNamesNGUI.UIRecipeLibraryWindow,
                nguiManager_.UiRoot.gameObject);

            SetContent(windowHierarchy_.transform, false, true);

            var craftSize = ContentMap.ClientSettings.workbenchCraftSize;
            // The cast truncates, so a craft size of 9 gives a 3x3 grid and 8 gives 2x2.
            var squareSize = (int)Math.Sqrt(craftSize);

            for (var i = 0; i < squareSize; ++i)
            {
                for (var j = 0; j < squareSize; ++j)
                {
                    var recipeSlot = prefabsManager_.InstantiateNGUIIn<RecipeLibraryUISlot>(
                        PrefabNamesNGUI.UIRecipeLibrarySlot,
                        windowHierarchy_.recipeConsumablesTable.gameObject);
                    // j becomes x and i becomes y, so x varies fastest as cells are added;
                    // SetSelectedRecipe matches ingredients to cells by these two values.
                    recipeSlot.x = j;
                    recipeSlot.y = i;

                    recipeSlots.Add(recipeSlot);
                }
            }

            var tempModelList = new List<RecipeModel>();

            foreach (KeyValuePair<string, RecipeModel> kvp in craftManager_.recipies)
            {
                if (kvp.Value.visibleAtOnce)
                {
                    tempModelList.Add(kvp.Value);
                }
            }

            // Sort the recipes.
            tempModelList.Sort(delegate(RecipeModel a, RecipeModel b)
            {
                // Group order wins first: groups 1 and 2 sort by group whatever their sortValue.
                // Within one group, sortValue 5 comes before 7. Ties on both keys can come out in
                // any order because List.Sort is not stable.
                var groupSortResult = a.groupSortValue.CompareTo(b.groupSortValue);

                if (groupSortResult != 0)
                {
                    return groupSortResult;
                }

                return a.sortValue.CompareTo(b.sortValue);
            });

            foreach (var recipeModel in tempModelList)
            {
                ArtikulsEntries currArtikulsEntry;
                
                // A recipe whose result id has no Artikuls entry gets no button.
                if (ContentMap.Artikuls.TryGetValue(recipeModel.artikulResultId, out currArtikulsEntry))
                {
                    var recipeButton = prefabsManager_.InstantiateNGUIIn<RecipeLibraryButtonHierarchy>(
                        PrefabNamesNGUI.UIRecipeLibraryButton,
                        windowHierarchy_.recipiesTable.gameObject);

                    recipeButton.resultName.text = currArtikulsEntry.title;
                    nguiManager_.SetIconSprite(recipeButton.resultImage, currArtikulsEntry.id.ToString());
                    recipeButton.recipeModel = recipeModel;

                    // recipeButton is declared inside the loop body, so each lambda captures its
                    // own button and selects that button's recipe.
                    EventDelegate.Set(recipeButton.button.onClick, () => { SetSelectedRecipe(recipeButton.recipeModel); });

                    recipeButtons.Add(recipeButton);
                }
            }

            // Both tables are laid out once, after all their children exist.
            windowHierarchy_.recipeConsumablesTable.Reposition();
            windowHierarchy_.recipiesTable.Reposition();

            windowHierarchy_.windowTitleLabel.text = Localisations.Get("UI_RecipeLibrary_Title");
        }

        private void SetSelectedRecipe(RecipeModel recipeModel)
        {
            // Cleared first so that a recipe with no building, or with an unknown one, shows no
            // requirement.
            windowHierarchy_.requiredLabel.text = string.Empty;
            // Removes the old highlight and blanks the description before the cells are refilled.
            RecipeLibraryUISlot.ClearCurrentSelection();

            if (recipeModel.recipeBuildings.Count > 0)
            {
                // Only the first listed building is shown.
                var targetBuildingid = recipeModel.recipeBuildings[0];
                BuildingsEntries targetBuilding;

                if (ContentMap.Buildings.TryGetValue(targetBuildingid, out targetBuilding))
                {
                    windowHierarchy_.requiredLabel.text = string.Format("{0}: {1}", Localisations.Get("UI_Required"), targetBuilding.title);
                }
            }

            foreach (var uiRecipeSlot in recipeSlots)
            {
                // The back-reference is set here. Before any recipe is chosen every cell has
                // artikulId 0, so OnClick never reaches the window without it.
                uiRecipeSlot.recipeLibraryWindow = this;

                // Every cell is reset to empty before matching, so cells from the previous recipe
                // don't carry over.
                uiRecipeSlot.label.text = string.Empty;
                uiRecipeSlot.emptySprite.enabled = true;
                uiRecipeSlot.icon.enabled = false;
                uiRecipeSlot.artikulId = 0;

                foreach (var recipeItemModel in recipeModel.recipeItems)
                {
                    if (recipeItemModel.x == uiRecipeSlot.x && recipeItemModel.y == uiRecipeSlot.y)
                    {
                        uiRecipeSlot.emptySprite.enabled = false;
                        uiRecipeSlot.icon.enabled = true;
                        // The count is shown only above 1: 3 shows "3", and 1 shows nothing.
                        uiRecipeSlot.label.text = recipeItemModel.artikulCount > 1 ? recipeItemModel.artikulCount.ToString() : string.Empty;
                        // A nonzero id is what makes the cell clickable in RecipeLibraryUISlot.
                        uiRecipeSlot.artikulId = (ushort)recipeItemModel.artikulId;

                        nguiManager_.SetIconSprite(uiRecipeSlot.icon, recipeItemModel.artikulId.ToString());
                        // The first recipe item at these coordinates wins.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Grid cells call this with their artikulId when selected and with 0 when deselected.
        /// </summary>
        public void UpdateSelectedItemDescription(ushort artikul)
        {
            SlotLogic.UpdateDescriptionLabel(artikul, windowHierarchy_.descriptionLabel);
        }
    }
}
