/*
 * One row of pers_races, keyed by race_id rather than a plain id, with a title and a description.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class PersRacesEntries : ContentItem
    {
        public int race_id;
        public string title;
        public string description;


        public override void Deserialize()
        {

            base.Deserialize();

            race_id = TryGetInt("race_id");
            // race_id doubles as the key in ContentMap.PersRaces.
            intKey = race_id;

            title = TryGetString("title");
            description = TryGetString("description");

            base.Deserialize(); 
        }
    }
}
