namespace GameModel
{
	/// <summary>
	/// Boosters a player holds. The booster menu names the first and third SwapLimit and
	/// RemoveItems, the buttons Move and Remove.
	/// </summary>
	public enum BoosterType
	{
		Move,
		Shuffle,
		Remove,
		HorizontalLine,
		Time,
		MoneyDigit,

		SwapLimit = Move,
		RemoveItems = Remove
	}
}
