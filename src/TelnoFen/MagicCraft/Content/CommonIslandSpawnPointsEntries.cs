/*
 * One row of common_island_spawn_points, keyed by id, giving a spawn pos and rotation as unparsed
 * strings for the common island whose id is island_id.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class CommonIslandSpawnPointsEntries : ContentItem
    {
        public int id;
        public int island_id;
        public string pos;
        public string rotation;


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            island_id = TryGetInt("island_id");
            pos = TryGetString("pos");
            rotation = TryGetString("rotation");

            base.Deserialize(); 
        }
    }
}
