/*
 * One row of recipe_items, keyed by its own id: a count artikul_cnt of the artikul artikul_id at
 * grid position x, y of recipe recipe_id, so a recipe spans as many rows as it has filled cells.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class RecipeItemsEntries : ContentItem
    {
        public int id;
        public int recipe_id;
        public int x;
        public int y;
        public int artikul_id;
        public int artikul_cnt;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            recipe_id = TryGetInt("recipe_id");
            x = TryGetInt("x");
            y = TryGetInt("y");
            artikul_id = TryGetInt("artikul_id");
            artikul_cnt = TryGetInt("artikul_cnt");

            base.Deserialize(); 
        }
    }
}
