namespace AnimationOrTween
{
	/// <summary>
	/// When a tween is enabled, the direction can either be left as is, or set to match the current state.
	/// </summary>

	public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState, }
}
