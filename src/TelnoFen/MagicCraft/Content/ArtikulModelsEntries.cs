/*
 * One row of the artikul_models table, keyed by id, naming an asset bundle whose full path
 * GetFullBundlePath builds.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class ArtikulModelsEntries : ContentItem
    {
        public int id;
        public string title;
        public string bundle;


        

        /// <summary>
        /// For bundle sword this returns content/artikul_models/sword.
        /// </summary>
        public string GetFullBundlePath()
        {
            return "content/artikul_models/" + bundle;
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
