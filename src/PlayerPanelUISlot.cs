/*
 * A quick-panel slot: it shows its number key and is selected by a click. Its selection toggle
 * works as one of a radio group: turning it on turns off the other panel slots' toggles.
 */
using UnityEngine;

public class PlayerPanelUISlot : InventoryUISlot
{
    public UILabel bindKeyLabel;
    public UIToggle selectionToggle;

    private void Start()
    {
        EventDelegate.Add(selectionToggle.onChange, OnSelectionChanged);
    }

    private void OnClick()
    {
        slotController.SelectSlotByIndex(slotID);
    }

    private void OnSelectionChanged()
    {
        if (!selectionToggle.value)
        {
            return;
        }
        foreach (var other in transform.parent.gameObject.GetComponentsInChildren<PlayerPanelUISlot>())
        {
            if (other != this && other.selectionToggle.value)
            {
                other.selectionToggle.value = false;
            }
        }
    }
}
