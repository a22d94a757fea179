/*
 * One row of the atlases table, keyed by id, with a title and a bundle name that GetFullBundlePath
 * turns into a full path.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class AtlasesEntries : ContentItem
    {
        public int id;
        public string title;
        public string bundle;


        

        public string GetFullBundlePath()
        {
            // For bundle main the result is content/atlases/main.
            return "content/atlases/" + bundle;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            bundle = TryGetString("bundle");

            base.Deserialize(); 
        }
    }
}
