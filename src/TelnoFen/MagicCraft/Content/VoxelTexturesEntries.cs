/*
 * Reads one voxel texture content row into typed integer fields, each through TryGetInt, and
 * stores the row's id as intKey.
 */
using UnityEngine;

namespace TelnoFen.MagicCraft.Content
{
    public class VoxelTexturesEntries : ContentItem
    {
        public int id;
        public int voxel_id;
        public int texture_num;
        public int texture_id;
        public int side;

        public VoxelTexturesEntries()
        {
        }

        public override void Deserialize()
        {
            base.Deserialize();
            id = TryGetInt("id");
            // intKey is set from id right after it is read, so the row's integer key always equals
            // its id.
            intKey = id;
            voxel_id = TryGetInt("voxel_id");
            texture_num = TryGetInt("texture_num");
            texture_id = TryGetInt("texture_id");
            side = TryGetInt("side");

            base.Deserialize();
        }
    }
}
