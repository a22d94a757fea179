namespace AnimationOrTween
{
	/// <summary>
	/// All tween conditions follow the same pattern: They will either play, animate in reverse, or toggle (play based on their current direction).
	/// </summary>

	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }
}
