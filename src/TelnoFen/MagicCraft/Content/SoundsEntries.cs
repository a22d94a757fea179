/*
 * One row of the sounds table, keyed by id, with a title and a filename.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class SoundsEntries : ContentItem
    {
        public int id;
        public string title;
        public string filename;


        

        public string GetFullnamePath()
        {
            // Adds the prefix content/sounds/, so filename hit.ogg gives content/sounds/hit.ogg.
            return "content/sounds/" + filename;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            filename = TryGetString("filename");

            base.Deserialize(); 
        }
    }
}
