/*
 * One row of the artikuls table (every item a slot can hold), keyed by id. type_id 2 marks a
 * building; voxel_id, model_id, instrument_id and building_id link the item to a block, a model, a
 * tool and a building, 0 meaning none.
 */
namespace TelnoFen.MagicCraft.Content
{
    public class ArtikulsEntries : ContentItem
    {
        public int id;
        public string title;
        public int stack_size;
        public int type_id;
        public int voxel_id;
        public int model_id;
        public int instrument_id;
        public int building_id;


        public override void Deserialize()
        {
            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            stack_size = TryGetInt("stack_size");
            type_id = TryGetInt("type_id");
            voxel_id = TryGetInt("voxel_id");
            model_id = TryGetInt("model_id");
            instrument_id = TryGetInt("instrument_id");
            building_id = TryGetInt("building_id");
        }
    }
}
