namespace AnimationOrTween
{
	/// <summary>
	/// Animation play direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Signed values: -1 plays backward and +1 plays forward.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
