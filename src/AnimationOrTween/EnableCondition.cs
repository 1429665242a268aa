namespace AnimationOrTween
{
	/// <summary>
	/// Easing conditions dictate what happens when the easing is activated on a game object that's disabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Zero value, so an unset field means DoNothing.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
