namespace GameModel
{
	/// <summary>
	/// Special effect of a gem. The values 1 to 4 are the ones RandomGrouping draws from; the
	/// aliases are the names the board, the effect pools and the highlights use for the same value.
	/// </summary>
	public enum EffectType
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
		Crosshair = 3,
		Grouping = 4,
		RandomGrouping = 5,
		Hyper = 6,

		Rows = Horizontal,
		HorizontalMerge = Horizontal,
		Fire = Horizontal,

		Columns = Vertical,
		VerticalMerge = Vertical,
		Lightning = Vertical,

		BombsRow = Crosshair,
		MergedBoth = Crosshair,

		BombsSquare = Grouping,
		Explosion = Grouping,
		Explosive = Grouping,

		HyberColorBlock = Hyper
	}
}
