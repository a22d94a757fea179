/*
 * One row of sound_group_links, keyed by its own id, pairing a group_id from sound_groups with a
 * sound_id from sounds, so one group can list many sounds.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class SoundGroupLinksEntries : ContentItem
    {
        public int id;
        public int group_id;
        public int sound_id;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            group_id = TryGetInt("group_id");
            sound_id = TryGetInt("sound_id");

            base.Deserialize(); 
        }
    }
}
