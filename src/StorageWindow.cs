/*
 * Shows backpack and storage contents side by side in one window. Each side has its own
 * SlotController, tagged 'b' or 's', with its own table. Both write to one shared description
 * label. Both controllers are refreshed once on construction and again each time the window
 * becomes visible, so the slots match the current contents when opened. Clear hands cleanup to
 * both controllers.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft;

using UnityEngine;

using TelnoFen.MagicCraft.GameStates;

public class StorageWindow : GameWindow
{
    PrefabsManager    prefabsManager_;
    NGUIManager       nguiManager_;
	
	SlotController backpackSlotController_;
	SlotController storageSlotController_;
	
	StorageWindowHierarchy windowHierarchy_;
	
    public StorageWindow() : base(true, true)
    {
        // барьер для окон
        exclusiveGroup = 1;
        
        SingletonManager.Get(out prefabsManager_);
        SingletonManager.Get(out nguiManager_);
        // The NGUI prefab holder is loaded before the window prefab is instantiated from it.
        prefabsManager_.Load(PrefabHolders.NGuiPrefabsHolder);
		
		windowHierarchy_ = prefabsManager_.InstantiateNGUIIn<StorageWindowHierarchy>(PrefabNamesNGUI.UIStorageWindow, nguiManager_.UiRoot.gameObject);
		
        SetContent(windowHierarchy_.transform, false, true);

		backpackSlotController_ = new SlotController('b', windowHierarchy_.BackpackContentsTable, windowHierarchy_.DescriptionLabel, PrefabNamesNGUI.UIInventorySlot);
		storageSlotController_ = new SlotController('s', windowHierarchy_.StorageContentsTable, windowHierarchy_.DescriptionLabel, PrefabNamesNGUI.UIInventorySlot);
        UpdateView();

		ViewChanged += HandleViewChanged;
	}

    void HandleViewChanged(object sender, BoolEventArguments e)
    {
        if (Visible)
        {
            UpdateView();
        }
    }
	
	void UpdateView()
    {
        backpackSlotController_.UpdateView();
        storageSlotController_.UpdateView();   
    }
	
	public override void Clear()
	{
		backpackSlotController_.Clear();
		storageSlotController_.Clear();
	}	

}
