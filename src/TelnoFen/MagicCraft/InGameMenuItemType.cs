/*
 * Kinds of in-game menu item: toggle, action or game state.
 */
namespace TelnoFen.MagicCraft
{
	public enum InGameMenuItemType
	{
		Toggle, 
		Action, 
		GameState
	}
}
