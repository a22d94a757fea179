/*
 * Identifies in-game menu entries, with implicit values running from zero upward.
 */
namespace TelnoFen.MagicCraft
{
	public enum InGameMenuItemCode
	{
		SSAO, 
		FullScreen, 
		Quit, 
		Language, 
		Logout, 
		Login, 
		Restart
	}
}
