/*
 * Names and keys for server requests. LuaServerCommands holds request or action names plus the
 * numeric STACK_COUNT. LuaServerKeys holds the dictionary keys read and written in those messages,
 * such as the ones LuaServerCommand.ToStringDic and VoxelActionsServerCommand.FillRequest use. The
 * string values are what gets sent, so changing one changes what the server sees, while renaming a
 * constant does not.
 */
namespace TelnoFen.MagicCraft
{
	public class LuaServerCommands
	{
		/// <summary>
		/// The only non-string constant in this class.
		/// </summary>
		public const int STACK_COUNT = 25;

		public const string ISLAND_ACTIONS = "island_actions";
		public const string ISLAND_CHUNKS = "island_chunks";
		public const string ISLAND_CHUNKS_ALL = "island_chunks_all";
		public const string OTHER_PLAYER_ISLAND_CHUNKS = "other_player_island_chunks";

		public const string APP_RATING_EXTERNAL = "app_rating_external";

		public const string APP_RATING_INTERNAL = "app_rating_internal";

		public const string APP_RATING_REFUSAL = "app_rating_refusal";

		public const string LOGOUT = "logout";

		public const string VOXEL_CREATE = "voxel_create";
		public const string VOXEL_DESTROY = "voxel_destroy";

		public const string SLOT_SWAP = "slot_swap";
		public const string SLOT_MOVE = "slot_move";
		public const string CRAFT_ITEM_ADD = "craft_item_add";
		public const string CRAFT_ITEM_DELETE = "craft_item_delete";

		public const string SYNC = "sync";

		public const string LOOT_TAKE = "loot_take";
		public const string LOOT_DROP = "loot_drop";
		public const string LOOT_MOVE = "loot_move";

		public const string CRAFT_START = "craft_start";
		public const string CRAFT_GET_RESULT = "craft_get_result";
		public const string CRAFT_GET_INSTANT_RESULT = "craft_get_instant_result";

		public const string PVP_INSTANCES = "pvp_instances";
		public const string PVP_ENTRY = "pvp_entry";

		public const string PVP_CHECK = "pvp_check";

		/// <summary>
		/// The value puts "player" first, unlike the constant name.
		/// </summary>
		public const string PVP_PLAYER_EXIT = "player_pvp_exit";
	}

	public class LuaServerKeys
	{
		public const string USER_ID = "user_id";
		public const string PERS_ID = "pers_id";
		public const string SID = "sid";

		/// <summary>
		/// ACTIONS is the batch list key set by FillRequest. ACTION is the per-command name key set
		/// by ToStringDic.
		/// </summary>
		public const string ACTIONS = "actions";
		public const string ACTION = "action";

		/// <summary>
		/// FillRequest uses this key for the batch's shared voxel position.
		/// </summary>
		public const string POSITION = "position";
		public const string CURRENT_SLOT_ID = "cur_slot_id";
		public const string X = "x";
		public const string Y = "y";
		public const string Z = "z";

		public const string ISLAND_X = "island_x";
		public const string ISLAND_Y = "island_y";
		public const string ISLAND_Z = "island_z";

		public const string SLOT_ID = "slot_id";
		public const string SLOTS = "slots";
		public const string STORAGE = "storage";
		public const string LOOT = "loot";
		public const string CRAFT = "craft";
		public const string BUILDINGS = "buildings";
		public const string MAIN = "main";
		public const string PLAYER = "player";
		public const string COMMON = "common";
		public const string RATING = "app_rating";
		public const string CHANGED_SLOTS = "changed_slots";
		public const string SERVER_TIME = "server_time";
		public const string ARTIKUL_ID = "artikul_id";
		public const string CHUNK_LIST = "chunk_list";

		public const string CHUNKS = "chunks";
		public const string CHUNK = "chunk";

		public const string ROTATION = "rotation";
		/// <summary>
		/// The value sent is "cnt", not "count". Match on the value when reading server data.
		/// </summary>
		public const string COUNT = "cnt";
		public const string LOOT_ID = "loot_id";

		/// <summary>
		/// ToStringDic writes these three as doubles when lootPosition is set.
		/// </summary>
		public const string LOOT_X = "loot_x";
		public const string LOOT_Y = "loot_y";
		public const string LOOT_Z = "loot_z";

		public const string FROM_SLOT_ID = "from_slot_id";
		public const string TO_SLOT_ID = "to_slot_id";

		public const string RECIPE_ID = "recipe_id";
		public const string BUILDING_REF = "building_ref";
		public const string BUILDING_ID = "building_id";
		public const string REF_ID = "ref_id";
		public const string START_TIME = "start_time";

		public const string FORK_ID = "fork_id";
		public const string ISLAND_ID = "island_id";
		public const string CLIENT_IP = "client_ip";
		public const string CLIENT_PORT = "client_port";

		public const string LIST = "list";

		public const string PLAYERS = "players";

		public const string FLAGS = "flags";
		public const string OTHER_PERS_ID = "other_pers_id";
		public const string CRAFT_CNT = "craft_cnt";


		public const string RATE_REWARD_TIME = "reward_time";

		/// <summary>
		/// Spelled this way in the code. The values sent are "refusal_time" and "refusal_cnt".
		/// </summary>
		public const string RATE_REFUSEAL_TIME = "refusal_time";

		public const string RATE_REFUSEAL_CNT = "refusal_cnt";

		public const string RATE_RATING = "rating";
	}
}
