/*
 * One row of the common_islands table (shared PvP islands), keyed by id: title, description, time
 * to live, rule flags (bit 0 dig, bit 1 build, bit 2 instant teleport) and the map file, which
 * lives under content/maps/.
 */
namespace TelnoFen.MagicCraft.Content
{
    public class CommonIslandsEntries : ContentItem
    {
        public int id;
        public string title;
        public string description;
        public int ttl;
        public int flags;
        public string map;


        /// <summary>
        /// For map arena.mcm this returns content/maps/arena.mcm.
        /// </summary>
        public string GetFullMapPath()
        {
            return "content/maps/" + map;
        }


        public override void Deserialize()
        {
            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            description = TryGetString("description");
            ttl = TryGetInt("ttl");
            flags = TryGetInt("flags");
            map = TryGetString("map");
        }
    }
}
