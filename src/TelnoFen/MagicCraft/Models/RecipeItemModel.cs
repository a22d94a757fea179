/*
 * Copies one recipe content entry into mutable fields: the artikul id and count, and its x, y
 * place in the recipe grid.
 */
using TelnoFen.MagicCraft.Content;

namespace TelnoFen.MagicCraft.Models
{
    public class RecipeItemModel
    {
        public int artikulId;
        public int artikulCount;
        public int x;
        public int y;
        
        public RecipeItemModel(RecipeItemsEntries recipeItemsEntry)
        {
            artikulId = recipeItemsEntry.artikul_id;
            artikulCount = recipeItemsEntry.artikul_cnt;
            x = recipeItemsEntry.x;
            y = recipeItemsEntry.y;
        }
    }
}
