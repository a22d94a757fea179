namespace AnimationOrTween
{
	/// <summary>
	/// When a tween is disabled, it can either be left as is, set to the beginning, or set to the end.
	/// </summary>

	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1, }
}
