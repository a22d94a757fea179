/*
 * One row of the bonuses table, keyed by id and holding only a title; bonus_items rows point back
 * to it through bonus_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class BonusesEntries : ContentItem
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
