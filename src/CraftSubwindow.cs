/*
 * A craft tab: the craft grid with its result slot beside the backpack slots, and a button that
 * opens the recipe library. The backpack craft uses the backpack grid size, a building's craft the
 * workbench size. Showing the tab redraws both sides; hiding it drops what is left in the grid.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;

public class CraftSubwindow : GameSubwindow
{
    public CraftSubwindowHierarchy windowHierarchy;

    public event EventHandler<EventArgs> OnRecipeLibraryButtonClicked;

    private readonly CraftController craftController_;
    private readonly SlotController backpackSlotController_;

    public CraftSubwindow(bool isBackpackCraft)
    {
        NGUIManager nguiManager;
        PrefabsManager prefabsManager;
        SingletonManager.Get(out nguiManager);
        SingletonManager.Get(out prefabsManager);

        prefabsManager.Load(PrefabHolders.NGuiPrefabsHolder);

        windowHierarchy = prefabsManager.InstantiateNGUIIn<CraftSubwindowHierarchy>(
            PrefabNamesNGUI.UICraftSubwindow,
            nguiManager.UiRoot.gameObject);

        base.container = windowHierarchy.gameObject;

        windowHierarchy.CraftTitle.text = Localisations.Get("UI_Craft_Title");
        windowHierarchy.BackpackTitle.text = Localisations.Get("UI_Backpack_Title");
        windowHierarchy.RecipeLibraryButton.GetComponentInChildren<UILabel>().text = Localisations.Get("UI_RecipeLibrary_Title");
        // Timed crafting is not offered: results are taken at once from the result slot.
        windowHierarchy.StartCraftButton.gameObject.SetActive(false);
        windowHierarchy.Timer.text = string.Empty;

        craftController_ = new CraftController(windowHierarchy, isBackpackCraft);
        backpackSlotController_ = new SlotController('b', windowHierarchy.BackpackContentsTable, windowHierarchy.DescriptionLabel);

        EventDelegate.Set(windowHierarchy.RecipeLibraryButton.onClick, HandleRecipeLibraryClick);

        ViewChanged += HandleViewChanged;
    }

    private void HandleRecipeLibraryClick()
    {
        if (OnRecipeLibraryButtonClicked != null)
        {
            OnRecipeLibraryButtonClicked(this, EventArgs.Empty);
        }
    }

    private void HandleViewChanged(object sender, BoolEventArguments e)
    {
        if (Visible)
        {
            craftController_.UpdateView();
            backpackSlotController_.UpdateView();
        }
        else
        {
            craftController_.OnClose();
        }
    }

    public override void Clear()
    {
        ViewChanged -= HandleViewChanged;
        craftController_.Clear();
        backpackSlotController_.Clear();
    }
}
