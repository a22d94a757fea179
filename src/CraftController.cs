/*
 * Drives the crafting grid view. The constructor builds a square of craft slot widgets sized from
 * client settings, binds the result slot and subscribes to two craft manager events. Each refresh
 * reads the craft manager's current mediator, copies its grid cells and result slot into the
 * widgets, then sets whether the result may be dragged. OnClose passes leftover consumables to the
 * craft manager. Clear removes the event handlers and must run before the controller is dropped.
 */
using TelnoFen.MagicCraft.Managers;
using System;

using TelnoFen.MagicCraft.Models;

public class CraftController : SlotController
{
    private CraftManager craftManager_;

    public CraftResultUISlot resultCraftSlotView;

    /// <summary>
    /// The parameterless base constructor runs first, so the slot, prefab, NGUI and craft managers
    /// are already fetched. That constructor fetches no input manager and subscribes to no button
    /// presses.
    /// </summary>
    public CraftController(CraftSubwindowHierarchy subwindowHierarchy, bool isBackpackCraft)
    {
        SingletonManager.Get(out craftManager_);
        int craftSize = isBackpackCraft
            ? TelnoFen.MagicCraft.Content.ContentMap.ClientSettings.backpackCraftSize
            : TelnoFen.MagicCraft.Content.ContentMap.ClientSettings.workbenchCraftSize;
        // The grid side is the truncated square root of the configured size, so a size of 9 gives
        // a 3 by 3 grid.
        var sideSize = (int)Math.Sqrt(craftSize);

        subwindowHierarchy.CraftContentsTable.columns = sideSize;
        // Slot IDs are numbered from 0 in row order. UpdateView places models by each model's own
        // index, not by row and column.
        slotsView_ = new InventoryUISlot[craftSize];
        int count = 0;
        for (int i = 0; i < sideSize; i++)
        {
            for (int j = 0; j < sideSize; j++)
            {
                InventoryUISlot slot = prefabsManager_.InstantiateNGUIIn<CraftUISlot>(PrefabNamesNGUI.UICraftSlot, subwindowHierarchy.CraftContentsTable.gameObject);
                slot.slotController = this;
                slot.slotID = count;
                slotsView_[count] = slot;
                count++;
            }
        }

        subwindowHierarchy.CraftContentsTable.Reposition();

        resultCraftSlotView = subwindowHierarchy.CraftResultSlot;
        resultCraftSlotView.slotController = this;

        // Both handlers stay attached until Clear removes them.
        craftManager_.OnResultCraftSlotChanged += OnResultCraftSlotChanged;
        craftManager_.OnCraftGetResult += OnCraftGetResult;

        descriptionLabel_ = subwindowHierarchy.DescriptionLabel;
        UpdateView();
    }

    private void OnResultCraftSlotChanged(object sender, EventArgs e)
    {
        // With no active mediator there is no craft session, so the result view is left as it is.
        if (craftManager_.currentMediator == null)
        {
            return;
        }
        FillSlotView(resultCraftSlotView, craftManager_.currentMediator.resultCraftSlot);
        CheckCraftState();
    }

    private void OnCraftGetResult(object sender, EventArgs e)
    {
        UpdateView();
    }


    /// <summary>
    /// Only Initial and CanCraft change draggability, and any other state leaves IsMovable
    /// unchanged. Both callers check for a mediator first, because this reads currentMediator
    /// directly.
    /// </summary>
    private void CheckCraftState()
    {
        CraftState state = craftManager_.currentMediator.craftState;
        switch (state)
        {
            case CraftState.Initial:
                resultCraftSlotView.IsMovable = false;
                break;

            case CraftState.CanCraft:
                resultCraftSlotView.IsMovable = true;
                break;
        }
    }

    public override void UpdateView()
    {
        // Skips the refresh when no mediator is active, or when the mediator's slot count differs
        // from the number of widgets built here.
        if ((craftManager_.currentMediator == null) || (craftManager_.currentMediator.craftSlotsCount != slotsView_.Length))
        {
            return;
        }

        CraftSlotModel[][] sourceCells = craftManager_.currentMediator.craftSlots;
        for (int i = 0; i < craftManager_.currentMediator.sideSize; i++)
        {
            for (int j = 0; j < craftManager_.currentMediator.sideSize; j++)
            {
                CraftSlotModel modelSlot = sourceCells[i][j];
                // ObservedItem is set before filling, so the widget's drag and drop handlers act
                // on the model it shows.
                slotsView_[modelSlot.index].ObservedItem = modelSlot;
                FillSlotView(slotsView_[modelSlot.index], modelSlot);
            }
        }
        resultCraftSlotView.ObservedItem = craftManager_.currentMediator.resultCraftSlot;
        FillSlotView(resultCraftSlotView, craftManager_.currentMediator.resultCraftSlot);
        CheckCraftState();
    }

    public void OnClose()
    {
        // Items still in the grid are handled by the craft manager's DropCraftConsumables, and the
        // widgets are not refreshed here.
        craftManager_.DropCraftConsumables();
    }

    public override void Clear()
    {
        // The base Clear stops any drag, clears the backpack selection and nulls the slot array
        // before the craft handlers are removed.
        base.Clear();

        craftManager_.OnResultCraftSlotChanged -= OnResultCraftSlotChanged;
        craftManager_.OnCraftGetResult -= OnCraftGetResult;

        UnityEngine.Object.Destroy(resultCraftSlotView);
        resultCraftSlotView = null;
    }
}
