/*
 * One row of the islands table (private islands), keyed by id: the area a player may change and
 * the client map file, which lives under content/maps/.
 */
namespace TelnoFen.MagicCraft.Content
{
    public class IslandsEntries : ContentItem
    {
        public int id;
        public string title;
        public string client_map;
        public int changeable_area_x1;
        public int changeable_area_z1;
        public int changeable_area_x2;
        public int changeable_area_z2;


        /// <summary>
        /// For client_map island.mcm this returns content/maps/island.mcm.
        /// </summary>
        public string GetFullClientMapPath()
        {
            return "content/maps/" + client_map;
        }


        public override void Deserialize()
        {
            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            client_map = TryGetString("client_map");
            changeable_area_x1 = TryGetInt("changeable_area_x1");
            changeable_area_z1 = TryGetInt("changeable_area_z1");
            changeable_area_x2 = TryGetInt("changeable_area_x2");
            changeable_area_z2 = TryGetInt("changeable_area_z2");
        }
    }
}
