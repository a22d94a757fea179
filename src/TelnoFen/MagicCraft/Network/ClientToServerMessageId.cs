/*
 * Defines the ids of messages the client sends to the server, numbered consecutively from 10001,
 * well above UNET's built-in ids.
 */
namespace TelnoFen.MagicCraft.Network
{
    public class ClientToServerMessageId
    {
        public const short TEST_MESSAGE = 10001;
        public const short REQUEST_INITIAL_DATA = TEST_MESSAGE + 1;

        public const short PLAYER_ACTION_UPDATE = REQUEST_INITIAL_DATA + 1;

        public const short VOXEL_CREATE = PLAYER_ACTION_UPDATE + 1;
        public const short SWAP_SLOTS = VOXEL_CREATE + 1;
        public const short MOVE_SLOT = SWAP_SLOTS + 1;

        public const short CREATE_LOOT = MOVE_SLOT + 1;
        public const short MOVE_LOOT = CREATE_LOOT + 1;
        public const short TAKE_LOOT = MOVE_LOOT + 1;

        public const short VOXEL_DESTROY = TAKE_LOOT + 1;

        public const short PLAYER_QUIT = VOXEL_DESTROY + 1;

        public const short DROP_LOOT = PLAYER_QUIT + 1;

        public const short PLAYER_LOOK_UPDATE = DROP_LOOT + 1;

        /// <summary>
        /// Each id is one more than the one above it, so inserting a constant shifts every later
        /// value; here UPDATE_PLAYER_TARGET is 10014 and PLAYER_ATTACK is 10015, and the server
        /// must use the same numbers.
        /// </summary>
        public const short UPDATE_PLAYER_TARGET = PLAYER_LOOK_UPDATE + 1;
        public const short PLAYER_ATTACK = UPDATE_PLAYER_TARGET + 1;
    }
}
