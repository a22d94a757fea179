/*
 * Ids of the islands rows that stand for a kind of island rather than one island.
 */
namespace TelnoFen.MagicCraft.Content
{
	public enum TypeId
	{
		OtherPlayer = 2
	}
}
