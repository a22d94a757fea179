namespace TelnoFen.MagicCraft.Logic
{
	public enum MoveSwapError
	{
		/// <summary>
		/// Implicit values from zero; Error is the last value.
		/// </summary>
		Move, 
		Swap, 
		Error
	}
}
