/*
 * One inventory slot: its name, index, count and artikul. Craft slots add a grid position, and
 * their type decides which events SlotManager raises.
 */
using System;

namespace TelnoFen.MagicCraft.Models
{
    public class SlotModel
    {
        /// <summary>
        /// Slot names begin with one of these codes. SlotManager uses them as keys and checks the
        /// first character of a name.
        /// </summary>
        public const char BACKPACK = 'b';
        public const char STORAGE = 's';
        public const char PANEL = 'p';

        public String name;
        public int index;
        public int count;
        public UInt16 artikul;
        
        /// <summary>
        /// Emptiness depends on the artikul alone, whatever the count holds.
        /// </summary>
        public bool IsEmpty { get { return artikul == 0; } }
    }

    public class CraftSlotModel : SlotModel
    {
        public int x;
        public int y;
    }
}
