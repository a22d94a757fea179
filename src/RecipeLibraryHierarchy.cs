/*
 * References to the recipe library's two tables and its description, title and required labels.
 */
using UnityEngine;

public class RecipeLibraryHierarchy : MonoBehaviour
{
    public UITable recipiesTable;
    public UITable recipeConsumablesTable;
    public UILabel descriptionLabel;
    public UILabel windowTitleLabel;
    public UILabel requiredLabel;
}
