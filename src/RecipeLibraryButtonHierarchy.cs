/*
 * Recipe list entry with a result name, image and button, plus the recipe model it shows.
 */
using UnityEngine;

using TelnoFen.MagicCraft.Models;

public class RecipeLibraryButtonHierarchy : ScrollButtonBaseHierarchy
{
    public UILabel resultName;
    public UISprite resultImage;
    public UIButton button;

    public RecipeModel recipeModel;
}
