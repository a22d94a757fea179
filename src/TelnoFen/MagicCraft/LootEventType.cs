/*
 * Distinguishes moving, spawning and taking loot, with values from zero.
 */
namespace TelnoFen.MagicCraft
{
	public enum LootEventType
	{
		MoveLoot, 
		SpawnLoot, 
		TakeLoot
	}
}
