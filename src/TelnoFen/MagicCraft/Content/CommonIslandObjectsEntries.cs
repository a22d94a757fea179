/*
 * One row of common_island_objects, keyed by id, placing an object model on the island island_id;
 * pos and rotation stay raw strings and target_id is read as stored.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class CommonIslandObjectsEntries : ContentItem
    {
        public int id;
        public int island_id;
        public int object_model_id;
        public string pos;
        public string rotation;
        public int target_id;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            island_id = TryGetInt("island_id");
            // Refers to a key of the ObjectModels table.
            object_model_id = TryGetInt("object_model_id");
            pos = TryGetString("pos");
            rotation = TryGetString("rotation");
            target_id = TryGetInt("target_id");

            base.Deserialize(); 
        }
    }
}
