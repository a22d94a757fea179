/*
 * One row of sound_groups, keyed by id and holding only a title; its members come from
 * sound_group_links rows with a matching group_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class SoundGroupsEntries : ContentItem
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
