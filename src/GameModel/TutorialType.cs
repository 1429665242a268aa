namespace GameModel
{
	/// <summary>
	/// None and Undefined are one value: the grid queues a tutorial only while none is active, and
	/// play resets the queue to Undefined.
	/// </summary>
	public enum TutorialType
	{
		None = 0,
		Undefined = None,
		Special,
		Hyper,
		Money,
		TimeAmount,
		HorizontalLine
	}
}
