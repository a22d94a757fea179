/*
 * References to the craft subwindow's tables, buttons, result slot and labels.
 */
using UnityEngine;

using TelnoFen.MagicCraft.Models;

public class CraftSubwindowHierarchy : MonoBehaviour
{
    public UITable BackpackContentsTable;
    public UITable CraftContentsTable;
    public UIButton StartCraftButton;
    public CraftResultUISlot CraftResultSlot;
    public UILabel Timer;
    public UILabel DescriptionLabel;
    public UIButton RecipeLibraryButton;
    public UILabel CraftTitle;
    public UILabel BackpackTitle;
}
