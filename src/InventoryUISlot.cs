/*
 * A slot widget bound to one slot model through its SlotController. NGUI's drag messages move
 * items: OnDragStart picks up this slot's stack, OnDrop on another slot moves the whole stack
 * there (merging or swapping as SlotLogic decides), or half of it while Shift is held, and
 * OnDragEnd ends the drag. Dropping the result of a craft takes the craft. After a drop both
 * sides and the player panel are redrawn.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Managers;
using TelnoFen.MagicCraft.Models;
using UnityEngine;

public class InventoryUISlot : BaseUISlot
{
    public SlotModel ObservedItem;
    public SlotController slotController;
    public int slotID;
    public string itemName;

    /// <summary>
    /// The slot whose stack is being dragged, or null.
    /// </summary>
    protected static InventoryUISlot dragged_;

    public static void StopDrag()
    {
        dragged_ = null;
    }

    protected virtual void OnDragStart()
    {
        if (ObservedItem == null || ObservedItem.IsEmpty)
        {
            return;
        }
        dragged_ = this;
        slotController.UpdateSelectedItemDescription(ObservedItem.artikul);
    }

    protected virtual void OnDrop(GameObject go)
    {
        InventoryUISlot source = go.GetComponent<InventoryUISlot>();
        if (source == null || source != dragged_ || source == this || ObservedItem == null)
        {
            return;
        }

        if (source is CraftResultUISlot)
        {
            slotController.TakeCraftResult(ObservedItem);
        }
        else if (Input.GetKey(KeyCode.LeftShift))
        {
            slotController.MoveSlot(source.ObservedItem, ObservedItem, (source.ObservedItem.count + 1) / 2);
        }
        else
        {
            slotController.SwapSlots(source.ObservedItem, ObservedItem);
        }

        source.OnContentsChanged();
        OnContentsChanged();
        source.slotController.UpdateView();
        slotController.UpdateView();
        SingletonManager.Get<SlotManager>().UpdatePlayerPanel();
    }

    protected virtual void OnDragEnd()
    {
        StopDrag();
    }

    /// <summary>
    /// Called on both sides of a drop after the models changed.
    /// </summary>
    protected virtual void OnContentsChanged()
    {
    }

    /// <summary>
    /// Called by the drop surface when the dragged widget is released on it.
    /// </summary>
    public virtual void DropCurrentItemToLoot()
    {
        if (this != dragged_ || ObservedItem == null || ObservedItem.IsEmpty)
        {
            return;
        }
        slotController.DropSlotToLoot(ObservedItem, this is CraftUISlot);
        OnContentsChanged();
        slotController.UpdateView();
        SingletonManager.Get<SlotManager>().UpdatePlayerPanel();
    }
}
