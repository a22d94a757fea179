/*
 * Holds the integer type id 2, named Building, as a constant.
 */
namespace TelnoFen.MagicCraft.Managers
{
	public static class ArtikulTypeId
	{
		public const int Building = 2;
	}
}
