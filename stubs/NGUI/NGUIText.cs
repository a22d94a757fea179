// Stand-in for NGUI's NGUIText: only its Alignment enum is named by the game.
public static class NGUIText
{
	public enum Alignment
	{
		Left,
	}
}
