/*
 * The result cell of a craft grid. Its item can be dragged out, onto a slot, only while the grid
 * holds a recipe; nothing can be dropped into it or thrown out of it.
 */
using UnityEngine;

public class CraftResultUISlot : InventoryUISlot
{
    public bool IsMovable { get; set; }

    protected override void OnDragStart()
    {
        if (IsMovable)
        {
            base.OnDragStart();
        }
    }

    protected override void OnDrop(GameObject go)
    {
    }

    public override void DropCurrentItemToLoot()
    {
    }
}
