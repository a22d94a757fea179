/*
 * The backpack tab of the inventory window: one slot widget per backpack slot and the description
 * of the selected item. The slots are redrawn each time the tab is shown.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;

public class BackpackSubwindow : GameSubwindow
{
    public BackpackSubwindowHierarchy windowHierarchy;

    private readonly SlotController slotController_;

    public BackpackSubwindow()
    {
        NGUIManager nguiManager;
        PrefabsManager prefabsManager;
        SingletonManager.Get(out nguiManager);
        SingletonManager.Get(out prefabsManager);

        prefabsManager.Load(PrefabHolders.NGuiPrefabsHolder);

        windowHierarchy = prefabsManager.InstantiateNGUIIn<BackpackSubwindowHierarchy>(
            PrefabNamesNGUI.UIBackpackSubwindow,
            nguiManager.UiRoot.gameObject);

        base.container = windowHierarchy.gameObject;

        windowHierarchy.BackpackTitle.text = Localisations.Get("UI_Backpack_Title");

        slotController_ = new SlotController('b', windowHierarchy.ContentsTable, windowHierarchy.DescriptionLabel);

        ViewChanged += HandleViewChanged;
    }

    private void HandleViewChanged(object sender, BoolEventArguments e)
    {
        if (Visible)
        {
            slotController_.UpdateView();
        }
    }

    public override void Clear()
    {
        ViewChanged -= HandleViewChanged;
        slotController_.Clear();
    }
}
