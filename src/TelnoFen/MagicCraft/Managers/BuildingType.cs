/*
 * Integer ids for building kinds: WorkBench 1, Stove 2, Reactor 3.
 */
namespace TelnoFen.MagicCraft.Managers
{
	public static class BuildingType
	{
		public const int WorkBench = 1;
		public const int Stove = 2;
		public const int Reactor = 3;
	}
}
