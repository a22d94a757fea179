/*
 * One row of the buildings table, keyed by id, with a title and a fuel_type_id; recipe_buildings
 * rows refer to it through building_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class BuildingsEntries : ContentItem
    {
        public int id;
        public int fuel_type_id;
        public string title;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            fuel_type_id = TryGetInt("fuel_type_id");
            title = TryGetString("title");

            base.Deserialize(); 
        }
    }
}
