/*
 * One row of the instruments table, keyed by id. It gives a title, a durability_type_id pointing
 * into durability_types, a durability amount and two damage values, damage and damage_common, all
 * read as ints.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class InstrumentsEntries : ContentItem
    {
        public int id;
        public string title;
        public int durability_type_id;
        public int durability;
        public int damage;
        public int damage_common;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            durability_type_id = TryGetInt("durability_type_id");
            durability = TryGetInt("durability");
            damage = TryGetInt("damage");
            damage_common = TryGetInt("damage_common");

            base.Deserialize(); 
        }
    }
}
