/*
 * One row of the bonus_items table, keyed by its own id; bonus_id ties it to a row of the bonuses
 * table, alongside type_id, field and value read exactly as stored.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class BonusItemsEntries : ContentItem
    {
        public int id;
        public int bonus_id;
        public string type_id;
        public string field;
        public int value;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            bonus_id = TryGetInt("bonus_id");
            type_id = TryGetString("type_id");
            field = TryGetString("field");
            value = TryGetInt("value");

            base.Deserialize(); 
        }
    }
}
