/*
 * Fills the craft tab when crafting is unavailable. It instantiates its NGUI prefab under the UI
 * root, gives the prefab's game object to the base class as its container and sets a localised
 * message. InventoryWindow then re-parents the object under its own window.
 */
using TelnoFen.MagicCraft;
using TelnoFen.Infrastructure;

public class NotAvailableSubwindow : GameSubwindow
{
    private NGUIManager nguiManager_;
    private PrefabsManager prefabsManager_;

    public NotAvailableSubwindowHierarchy windowHierarchy;

    public NotAvailableSubwindow()
    {
        SingletonManager.Get(out nguiManager_);
        SingletonManager.Get(out prefabsManager_);

        prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);

        windowHierarchy = prefabsManager_.InstantiateNGUIIn<NotAvailableSubwindowHierarchy>(
            PrefabNamesNGUI.UINotAvailableSubwindow,
            nguiManager_.UiRoot.gameObject);

        base.container = windowHierarchy.gameObject;

        windowHierarchy.message.text = Localisations.Get("UI_Craft_Not_Available");
    }
}
