namespace GameModel
{
	/// <summary>
	/// What a board cell holds. A cleared cell is the default value, read as Empty by the grid and
	/// as None elsewhere, so both names share zero.
	/// </summary>
	public enum CellType
	{
		None = 0,
		Empty = None,
		Spawner,
		Red,
		Orange,
		Yellow,
		Green,
		Blue,
		Purple,
		Cyan,
		White
	}
}
