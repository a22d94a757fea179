/*
 * A cell of a craft grid: whenever its contents change, the grid is matched against the recipes
 * again.
 */
public class CraftUISlot : InventoryUISlot
{
    protected override void OnContentsChanged()
    {
        slotController.CheckCraftRecipe();
    }
}
