/*
 * One row of the fuel_types table; unlike most tables it is keyed by a string id through
 * stringKey, so ContentMap reads it with ReadString.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class FuelTypesEntries : ContentItem
    {
        public string id;
        public string title;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetString("id");
            stringKey = id;

            title = TryGetString("title");

            base.Deserialize(); 
        }
    }
}
