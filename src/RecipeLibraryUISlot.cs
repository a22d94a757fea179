/*
 * Lets one recipe-grid cell at a time be selected. A click on a cell that holds an ingredient
 * first clears the cell stored in the shared static selectedSlot, then highlights this cell and
 * shows its description in the window.
 */
using TelnoFen.MagicCraft;
using UnityEngine;

public class RecipeLibraryUISlot : BaseUISlot
{
    public GameObject selectionSprite;
    public int x;
    public int y;
    public ushort artikulId;

    public static RecipeLibraryUISlot selectedSlot;
    public RecipeLibraryWindow recipeLibraryWindow;

    private void OnClick()
    {
        if (artikulId != 0)
        {
            ClearCurrentSelection();
            selectedSlot = this;
            ToggleSelectionSprite(true);
        }
    }

    public static void ClearCurrentSelection()
    {
        ToggleSelectionSprite(false);
        selectedSlot = null;
    }

    private static void ToggleSelectionSprite(bool isOn)
    {
        if (selectedSlot != null)
        {
            selectedSlot.selectionSprite.SetActive(isOn);
            // Passing !isOn sends 0 when deselecting and the cell's artikulId when selecting.
            selectedSlot.UpdateItemDescription(!isOn);
        }
    }

    private void UpdateItemDescription(bool isEmpty)
    {
        recipeLibraryWindow.UpdateSelectedItemDescription(isEmpty ? (ushort)0 : artikulId);
    }
}
