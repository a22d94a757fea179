/*
 * One row of object_models, keyed by id, with a title, an int type_id and a bundle name.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class ObjectModelsEntries : ContentItem
    {
        public int id;
        public string title;
        public int type_id;
        public string bundle;


        

        public string GetFullBundlePath()
        {
            // Adds the prefix content/object_models/, so bundle tree gives
            // content/object_models/tree.
            return "content/object_models/" + bundle;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            type_id = TryGetInt("type_id");
            bundle = TryGetString("bundle");

            base.Deserialize(); 
        }
    }
}
