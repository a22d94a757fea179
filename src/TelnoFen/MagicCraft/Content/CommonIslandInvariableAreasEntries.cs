/*
 * One row of common_island_invariable_areas, keyed by id, giving per-axis bounds x1 and x2, y1 and
 * y2, z1 and z2 for the island with id island_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class CommonIslandInvariableAreasEntries : ContentItem
    {
        public int id;
        public int island_id;
        public int x1;
        public int x2;
        public int y1;
        public int y2;
        public int z1;
        public int z2;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            island_id = TryGetInt("island_id");
            // Each bound is read as stored; nothing here checks that the first value of a pair is
            // below the second.
            x1 = TryGetInt("x1");
            x2 = TryGetInt("x2");
            y1 = TryGetInt("y1");
            y2 = TryGetInt("y2");
            z1 = TryGetInt("z1");
            z2 = TryGetInt("z2");

            base.Deserialize(); 
        }
    }
}
