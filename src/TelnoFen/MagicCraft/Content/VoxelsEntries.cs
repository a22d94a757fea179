/*
 * One row of the voxels table (a block type), keyed by id. logic_flags is a bit mask of block
 * rules (bit 3: rotatable in the hand); transparency 1 marks a see-through block; light_color is
 * empty for blocks that give no light.
 */
namespace TelnoFen.MagicCraft.Content
{
    public class VoxelsEntries : ContentItem
    {
        public int id;
        public string title;
        public int model_id;
        public int sound_group_id;
        public int transparency;
        public string light_color;
        public int durability;
        public int durability_type_id;
        public int drop_artikul_id;
        public int logic_flags;


        public override void Deserialize()
        {
            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            model_id = TryGetInt("model_id");
            sound_group_id = TryGetInt("sound_group_id");
            transparency = TryGetInt("transparency");
            light_color = TryGetString("light_color");
            durability = TryGetInt("durability");
            durability_type_id = TryGetInt("durability_type_id");
            drop_artikul_id = TryGetInt("drop_artikul_id");
            logic_flags = TryGetInt("logic_flags");
        }
    }
}
