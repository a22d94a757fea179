/*
 * One recipe as the craft grid and the recipe library use it: the product and its count, the
 * handmade and library flags, the sort keys of its group and of itself, the building types that
 * can make it, and its ingredients in row-major order of the recipe pattern.
 */
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Models
{
    public class RecipeModel
    {
        public int recipeId;
        public int artikulResultId;
        public int artikulResultCount;
        public bool isHandmade;
        public bool visibleAtOnce;
        public float groupSortValue;
        public float sortValue;
        public List<int> recipeBuildings = new List<int>();
        /// <summary>
        /// Ordered by y, then x, the order in which CraftMediator.CheckForRecipe meets the filled
        /// cells.
        /// </summary>
        public List<RecipeItemModel> recipeItems = new List<RecipeItemModel>();
    }
}
