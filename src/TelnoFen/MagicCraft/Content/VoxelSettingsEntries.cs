/*
 * Holds the single voxel_settings record that ContentMap.FillSettings produces, so it sets no key.
 * Each field reads the key with the same name and casing, using the getter that matches the
 * field's type.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class VoxelSettingsEntries : ContentItem
    {
        public float DeathHeight;
        public int defaultDamage;
        public int dirtVoxelId;
        public float DurabilityTimeSpan;
        public float FixedTime;
        public float MinimumTime;
        /// <summary>
        /// Chunk size and scale stay raw strings; nothing in this class parses them.
        /// </summary>
        public string privateIslandChunkSize;
        public string privateIslandScale;
        public int resourceType;
        /// <summary>
        /// Both visibility distances are always loaded; this class does not choose between the
        /// mobile and PC values.
        /// </summary>
        public int visibilityDistanceMobile;
        public int visibilityDistancePC;


        public override void Deserialize()
        {

            base.Deserialize();

            DeathHeight = TryGetFloat("DeathHeight");
            defaultDamage = TryGetInt("defaultDamage");
            dirtVoxelId = TryGetInt("dirtVoxelId");
            DurabilityTimeSpan = TryGetFloat("DurabilityTimeSpan");
            FixedTime = TryGetFloat("FixedTime");
            MinimumTime = TryGetFloat("MinimumTime");
            privateIslandChunkSize = TryGetString("privateIslandChunkSize");
            privateIslandScale = TryGetString("privateIslandScale");
            resourceType = TryGetInt("resourceType");
            visibilityDistanceMobile = TryGetInt("visibilityDistanceMobile");
            visibilityDistancePC = TryGetInt("visibilityDistancePC");

            base.Deserialize(); 
        }
    }
}
