/*
 * One row of the skins table, keyed by id, with a title, a bundle name and a selectable flag read
 * as an int.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class SkinsEntries : ContentItem
    {
        public int id;
        public string title;
        public int selectable;
        public string bundle;


        

        public string GetFullBundlePath()
        {
            // Adds the prefix content/skins/, so bundle knight gives content/skins/knight.
            return "content/skins/" + bundle;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            selectable = TryGetInt("selectable");
            bundle = TryGetString("bundle");

            base.Deserialize(); 
        }
    }
}
