/*
 * One row of pers_classes, keyed by class_id rather than a plain id, giving a title, a description
 * and four int attributes: strength, intelligence, dexterity and vitality.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class PersClassesEntries : ContentItem
    {
        public int class_id;
        public string title;
        public string description;
        public int strength;
        public int intelligence;
        public int dexterity;
        public int vitality;


        public override void Deserialize()
        {

            base.Deserialize();

            class_id = TryGetInt("class_id");
            // class_id becomes the dictionary key, so ContentMap.PersClasses is looked up by class
            // id.
            intKey = class_id;

            title = TryGetString("title");
            description = TryGetString("description");
            strength = TryGetInt("strength");
            intelligence = TryGetInt("intelligence");
            dexterity = TryGetInt("dexterity");
            vitality = TryGetInt("vitality");

            base.Deserialize(); 
        }
    }
}
