namespace GameModel
{
	/// <summary>
	/// Blockers of a cell as bits: a block under the gem and a lock (opened by a normal clear) or
	/// a skull (opened only by an effect's sweep) over it.
	/// </summary>
	[System.Flags]
	public enum BlockType
	{
		Nothing = 0,
		Block = 1,
		Lockable = 2,
		Magicable = 4,

		Ice = Block,
		Lock = Lockable,
		Skull = Magicable
	}
}
