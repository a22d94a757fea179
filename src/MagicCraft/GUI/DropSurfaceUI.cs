/*
 * When a dragged slot widget is released on this surface, NGUI's OnDrop passes it in and its item
 * is dropped to loot. Objects without an InventoryUISlot are ignored.
 */
using UnityEngine;

namespace MagicCraft.GUI
{
    public class DropSurfaceUI : MonoBehaviour
    {
        private void OnDrop(GameObject go)
        {
            InventoryUISlot slotView = go.GetComponent<InventoryUISlot>();
            if (slotView != null)
            {
                slotView.DropCurrentItemToLoot();
            }
        }
    }
}
