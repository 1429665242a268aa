using System;

namespace GameModel
{
	/// <summary>
	/// One saved board cell.
	/// </summary>
	[Serializable]
	public struct SerializedCell
	{
		public CellType CellType;
		public EffectType EffectType;
		public BlockType BlockType;
	}

	/// <summary>
	/// A board that can be saved cell by cell, indexed [y, x].
	/// </summary>
	public interface IGridModel
	{
		SerializedCell this[int y, int x] { get; }
		int Height { get; }
		int Width { get; }
	}
}
