/*
 * Holds a single ushort named hand and nothing else.
 */
using UnityEngine;

namespace TelnoFen.MagicCraft.Data
{
    public class PlayerLookData
    {
        public ushort hand;
    }
}
