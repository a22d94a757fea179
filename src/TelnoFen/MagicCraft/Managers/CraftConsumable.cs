/*
 * An article id and a count, fixed when constructed.
 */
namespace TelnoFen.MagicCraft.Managers
{
    public class CraftConsumable
    {
        public CraftConsumable(int artikulId, int count) {
            ArtikulId = artikulId;
            Count = count;
        }        

        public int ArtikulId { get; private set; }

        public int Count { get; private set; }
    }
}
