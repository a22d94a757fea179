/*
 * One row of recipe_groups, keyed by id, with a title and a sort_val read as a float, so group
 * sort positions may be fractional.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class RecipeGroupsEntries : ContentItem
    {
        public int id;
        public string title;
        public float sort_val;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            sort_val = TryGetFloat("sort_val");

            base.Deserialize(); 
        }
    }
}
