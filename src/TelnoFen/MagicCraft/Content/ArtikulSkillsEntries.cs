/*
 * One row of the artikul_skills table, linking an artikul to a skill_id with an int value.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class ArtikulSkillsEntries : ContentItem
    {
        public int artikul_id;
        public string skill_id;
        public int value;


        public override void Deserialize()
        {

            base.Deserialize();

            artikul_id = TryGetInt("artikul_id");
            // Keyed by artikul_id rather than a row id, so two skills of one artikul share the
            // same key.
            intKey = artikul_id;

            skill_id = TryGetString("skill_id");
            value = TryGetInt("value");

            base.Deserialize(); 
        }
    }
}
