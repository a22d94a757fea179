namespace TelnoFen.MagicCraft.Logic
{
	public enum MoveSwapError
	{
		/// <summary>
		/// Implicit values from zero. None is the name callers test for an allowed move, the same
		/// value as Move; ErrorSwap is a swap refused because only part of a stack was dragged.
		/// </summary>
		Move, 
		Swap, 
		Error,
		ErrorSwap,
		None = Move
	}
}
