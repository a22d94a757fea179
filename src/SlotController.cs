/*
 * Binds slot widgets to one storage of the slot manager, chosen by a char storage type, and keeps
 * them in step with the models. The full constructor creates one widget per model slot, stores it
 * at the model's index and fills every widget. Player panel slots also get numbered key labels on
 * non-mobile builds and a per-slot update subscription. Swap, move, select, drop and craft-result
 * actions from the widgets are forwarded to the slot manager or to the craft manager's current
 * mediator. Any input button press cancels an ongoing drag and the backpack selection.
 */
using UnityEngine;
using System.Collections.Generic;

using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.Logic;
using TelnoFen.MagicCraft.Managers;

using TelnoFen.MagicCraft.Models;
using TelnoFen.Infrastructure;

public class SlotController
{
    /// <summary>
    /// Indexed by model slot index, so model indices must run from 0 to the slot count minus 1.
    /// </summary>
    protected InventoryUISlot[] slotsView_;
    /// <summary>
    /// Holds a model index, set by SelectSlot and SelectSlotByIndex.
    /// </summary>
    public int currentSelectedSlotIndex;
    private char storageType_;
    protected UILabel descriptionLabel_;
    public int slotCount;

    protected SlotManager slotManager_;
    protected PrefabsManager prefabsManager_;
    protected NGUIManager nguiManager_;
    protected InputManager inputManager_;

    private CraftManager craftManager_;

    public PrefabNamesNGUI slotType;

    public SlotController(char storageType, UITable contentsTable, UILabel descriptionLabel = null, PrefabNamesNGUI uiSlotType = PrefabNamesNGUI.UIInventorySlot)
    {
        SingletonManager.Get(out slotManager_);
        SingletonManager.Get(out prefabsManager_);
        SingletonManager.Get(out nguiManager_);
        SingletonManager.Get(out inputManager_);
        SingletonManager.Get(out craftManager_);

        storageType_ = storageType;
        descriptionLabel_ = descriptionLabel;
        slotType = uiSlotType;

        // The model list for this storage type decides how many widgets are made, and slotCount
        // keeps that number.
        List<SlotModel> sourceSlots = slotManager_.slots[storageType_];
        slotsView_ = new InventoryUISlot[sourceSlots.Count];
        slotCount = sourceSlots.Count;
        int count = 0;
        foreach (var modelSlot in sourceSlots)
        {
            // The counter is incremented before use, so the first slot's key label reads 1, the
            // second 2, and so on.
            count++;
            InventoryUISlot slot = prefabsManager_.InstantiateNGUIIn<InventoryUISlot>(uiSlotType, contentsTable.gameObject);
            slot.ObservedItem = modelSlot;
            slot.slotController = this;
            slot.slotID = modelSlot.index;
            // The array is filled by model index, while the table lays the widgets out in the
            // order they were created.
            slotsView_[modelSlot.index] = slot;
            PlayerPanelUISlot panelSlot = slot as PlayerPanelUISlot;
            if (panelSlot != null && !CompileConstants.MOBILE)
            {
                panelSlot.bindKeyLabel.text = count.ToString();
            }
        }

        contentsTable.Reposition();
        // UpdateView also stops any drag and clears the backpack selection before filling every
        // widget.
        UpdateView();

        // Only player panel controllers listen for single-slot updates, and Clear removes that
        // handler under the same test.
        if (slotType == PrefabNamesNGUI.UIPlayerPanelSlot)
        {
            slotManager_.OnUpdatePlayerPanelSlot += UpdatePlayerPanelSlot;
        }
        inputManager_.ButtonPressed += OnButtonPressed;
    }

    /// <summary>
    /// Leaves the storage type at its default and the input manager null, and subscribes to
    /// nothing. CraftController uses this constructor, builds its own widgets and overrides
    /// UpdateView.
    /// </summary>
    public SlotController()
    {
        SingletonManager.Get(out slotManager_);
        SingletonManager.Get(out prefabsManager_);
        SingletonManager.Get(out nguiManager_);

        SingletonManager.Get(out craftManager_);
    }

    public void UpdateSelectedItemDescription(ushort artikul)
    {
        // Nothing happens for a controller built without a description label.
        if (descriptionLabel_ == null)
        {
            return;
        }
        SlotLogic.UpdateDescriptionLabel(artikul, descriptionLabel_);
    }

    public virtual void UpdateView()
    {
        InventoryUISlot.StopDrag();
        BackpackUISlot.ClearCurrentSelection();
        List<SlotModel> sourceSlots = slotManager_.slots[storageType_];
        foreach (var modelSlot in sourceSlots)
        {
            InventoryUISlot slotView = slotsView_[modelSlot.index];
            FillSlotView(slotView, modelSlot);
        }
    }

    void UpdatePlayerPanelSlot(object sender, UpdatePlayerPanelSlotArgs e)
    {
        // Refreshes only the slot named in the event, looked up by its index.
        FillSlotView(e.Slot.index);
    }

    public void CheckCraftRecipe()
    {
        // Both craft calls go through the craft manager's current mediator, which must be set when
        // they are called.
        craftManager_.currentMediator.CheckForRecipe();
    }

    public void TakeCraftResult(SlotModel slotTo)
    {
        craftManager_.currentMediator.TakeCraftResult(slotTo);
    }

    public virtual SlotModel GetItem(int slotId)
    {
        return slotsView_[slotId].ObservedItem;
    }

    public void DropSlotToLoot(SlotModel slot, bool isCraftSlot)
    {
        slotManager_.DropSlotToLoot(slot, isCraftSlot);
    }

    public void SwapSlots(SlotModel slotFrom, SlotModel slotTo)
    {
        slotManager_.SwapSlotsContents(slotFrom, slotTo);
    }

    public void MoveSlot(SlotModel slotFrom, SlotModel slotTo, int count)
    {
        slotManager_.MoveSlotContents(slotFrom, slotTo, count);
    }

    public void SelectSlot(SlotModel slot)
    {
        currentSelectedSlotIndex = slot.index;
        slotManager_.SelectSlot(slot);
    }

    public void SelectSlotByIndex(int index)
    {
        // An index at or beyond the widget count is ignored.
        if (slotsView_.Length <= index)
        {
            return;
        }
        currentSelectedSlotIndex = index;
        slotManager_.SelectSlot(slotsView_[index].ObservedItem);

        PlayerPanelUISlot panelSlot = slotsView_[index] as PlayerPanelUISlot;
        if (panelSlot != null)
        {
            // Turning the toggle on also marks the panel slot as selected in the view, not only in
            // the slot manager.
            panelSlot.selectionToggle.value = true;
        }
    }

    public void FillSlotView(int slotIndex)
    {
        FillSlotView(slotsView_[slotIndex], slotsView_[slotIndex].ObservedItem);
    }
    
    protected void FillSlotView(InventoryUISlot slotView, SlotModel slot)
    {
        if (!slot.IsEmpty)
        {
            ArtikulsEntries entry;
            // An artikul missing from ContentMap.Artikuls leaves the widget exactly as it was,
            // neither cleared nor updated.
            if (TelnoFen.MagicCraft.Content.ContentMap.Artikuls.TryGetValue(slot.artikul, out entry))
            {
                slotView.emptySprite.enabled = false;
                // Counts show only for stackable items. Stack size 1 leaves the label empty, while
                // stack size 64 holding 12 items shows "12".
                string count = entry.stack_size > 1 ? slot.count.ToString() : string.Empty;
                slotView.label.text = count;
                slotView.itemName = entry.title;
                // The icon sprite is looked up by the entry id written as a string.
                nguiManager_.SetIconSprite(slotView.icon, entry.id.ToString());
                slotView.icon.enabled = true;
                // When this model is the slot manager's selected slot and the widget is a panel
                // slot, the toggle is turned on and the selection is sent to the slot manager
                // again.
                if (slot == slotManager_.SelectedSlot)
                {
                    PlayerPanelUISlot panelSlot = slotView as PlayerPanelUISlot;
                    if (panelSlot != null)
                    {
                        panelSlot.selectionToggle.value = true;
                        SelectSlot(panelSlot.ObservedItem);
                    }
                }
            }
        }
        else
        {
            slotView.emptySprite.enabled = true;
            slotView.label.text = string.Empty;
            slotView.icon.enabled = false;
        }
    }

    private void OnButtonPressed(object sender, InputEventArgs e)
    {
        // Any input button press ends an ongoing drag and clears the backpack selection.
        InventoryUISlot.StopDrag();
        BackpackUISlot.ClearCurrentSelection();
    }

    public virtual void Clear()
    {
        InventoryUISlot.StopDrag();
        BackpackUISlot.ClearCurrentSelection();
        if (slotType == PrefabNamesNGUI.UIPlayerPanelSlot)
        {
            slotManager_.OnUpdatePlayerPanelSlot -= UpdatePlayerPanelSlot;
        }
        // Only the full constructor subscribed, and only it set the input manager.
        if (inputManager_ != null)
        {
            inputManager_.ButtonPressed -= OnButtonPressed;
        }

        // After this, methods that index the widget array, such as FillSlotView, GetItem or
        // SelectSlotByIndex, cannot be used on this controller.
        slotsView_ = null;
    }
}
