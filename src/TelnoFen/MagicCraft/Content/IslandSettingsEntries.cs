/*
 * One row of island_settings, keyed by its string id through stringKey, with a separate name and a
 * value, both kept as raw strings.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class IslandSettingsEntries : ContentItem
    {
        public string id;
        public string name;
        public string value;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetString("id");
            stringKey = id;

            name = TryGetString("name");
            value = TryGetString("value");

            base.Deserialize(); 
        }
    }
}
