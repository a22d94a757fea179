/*
 * One row of the recipes table, keyed by id: the artikul and count it makes, its recipe group and
 * sort value, whether it can be made by hand (without a building) and whether it shows in the
 * recipe library from the start. Its ingredients are in recipe_items, its buildings in
 * recipe_buildings.
 */
namespace TelnoFen.MagicCraft.Content
{
    public class RecipesEntries : ContentItem
    {
        public int id;
        public string title;
        public int artikul_id;
        public int artikul_cnt;
        public int group_id;
        public float sort_val;
        public int handmade;
        public int visible;


        public override void Deserialize()
        {
            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            artikul_id = TryGetInt("artikul_id");
            artikul_cnt = TryGetInt("artikul_cnt");
            group_id = TryGetInt("group_id");
            sort_val = TryGetFloat("sort_val");
            handmade = TryGetInt("handmade");
            visible = TryGetInt("visible");
        }
    }
}
