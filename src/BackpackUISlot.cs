/*
 * A backpack or storage slot that can be selected by a click, one at a time: the selected slot
 * shows its selection sprite and its item's description.
 */
using UnityEngine;

public class BackpackUISlot : InventoryUISlot
{
    public GameObject selectionSprite;

    private static BackpackUISlot selectedSlot_;

    private void OnClick()
    {
        ClearCurrentSelection();
        if (ObservedItem != null && !ObservedItem.IsEmpty)
        {
            selectedSlot_ = this;
            selectionSprite.SetActive(true);
            slotController.UpdateSelectedItemDescription(ObservedItem.artikul);
        }
    }

    public static void ClearCurrentSelection()
    {
        if (selectedSlot_ != null)
        {
            selectedSlot_.selectionSprite.SetActive(false);
            selectedSlot_.slotController.UpdateSelectedItemDescription(0);
            selectedSlot_ = null;
        }
    }
}
