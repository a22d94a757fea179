/*
 * One row of island_objects, keyed by id; it has the same shape as common_island_objects but links
 * to a template_id instead of an island_id, with pos and rotation kept as raw strings.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class IslandObjectsEntries : ContentItem
    {
        public int id;
        public int template_id;
        public int object_model_id;
        public string pos;
        public string rotation;
        public int target_id;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            template_id = TryGetInt("template_id");
            // Refers to a key of the ObjectModels table.
            object_model_id = TryGetInt("object_model_id");
            pos = TryGetString("pos");
            rotation = TryGetString("rotation");
            target_id = TryGetInt("target_id");

            base.Deserialize(); 
        }
    }
}
