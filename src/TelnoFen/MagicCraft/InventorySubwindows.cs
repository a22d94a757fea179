namespace TelnoFen.MagicCraft
{
	/// <summary>
	/// Tabs of the inventory window; the values index the window's toggles, so they run from 0.
	/// </summary>
	public enum InventorySubwindows
	{
		Backpack = 0,
		Craft = 1
	}
}
