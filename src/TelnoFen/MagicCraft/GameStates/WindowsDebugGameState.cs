/*
 * A game state with an empty constructor and an empty Init. Entering it creates no objects,
 * registers no handlers and changes no settings. The debug behaviour its name suggests is not
 * present in this code.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.VoxelEngine;
using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
{
    public class WindowsDebugGameState : GameState
    {
        public WindowsDebugGameState()
        {
           
        }

        public override void Init()
        {
        }
    }
}
