/*
 * One row of voxel_options, keyed by an int id, with a name and a value kept as raw strings; it
 * has the same shape as voxel_logic_settings.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class VoxelOptionsEntries : ContentItem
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
