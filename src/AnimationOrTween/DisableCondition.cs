namespace AnimationOrTween
{
	/// <summary>
	/// Easing conditions dictate when to disable the widget if it's a part of a tween.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs follow Direction: -1 for reverse and +1 for forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
