/*
 * One row of recipe_buildings, keyed by its own id, linking a recipe_id to a building_id; a single
 * recipe can appear in several rows.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class RecipeBuildingsEntries : ContentItem
    {
        public int id;
        public int recipe_id;
        public int building_id;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            recipe_id = TryGetInt("recipe_id");
            building_id = TryGetInt("building_id");

            base.Deserialize(); 
        }
    }
}
