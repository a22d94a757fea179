/*
 * One row of the durability_types table, keyed by id with a title; instruments rows point to it
 * through durability_type_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class DurabilityTypesEntries : ContentItem
    {
        public int id;
        public string title;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");

            base.Deserialize(); 
        }
    }
}
