/*
 * One name and value pair from game_settings, keyed by its string id through stringKey; value
 * stays a raw string, with no conversion done here.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class GameSettingsEntries : ContentItem
    {
        public string id;
        public string value;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetString("id");
            stringKey = id;

            value = TryGetString("value");

            base.Deserialize(); 
        }
    }
}
