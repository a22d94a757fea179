/*
 * One row of voxel_logic_settings, keyed by an int id, holding a name and a value, both kept as
 * raw strings with no conversion here.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class VoxelLogicSettingsEntries : ContentItem
    {
        public int id;
        public string name;
        public string value;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            name = TryGetString("name");
            value = TryGetString("value");

            base.Deserialize(); 
        }
    }
}
