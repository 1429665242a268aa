using System;
using System.Collections.Generic;

namespace GameModel
{
	/// <summary>
	/// One game of one level: the board, what is left of its limits and what it has earned so far.
	/// Cells are flat and row-major (y * Width + x).
	/// </summary>
	[Serializable]
	public class GameData
	{
		public string LevelId;
		public SerializedCell[] Cells;
		public Dictionary<CellType, int> CollectedItems = new Dictionary<CellType, int>();
		public Dictionary<EffectType, int> EffectCount = new Dictionary<EffectType, int>();
		public int SwapLimit;
		public float TimeLimit;
		public long Score;
		public int Coins;
		public int ItemsConsumed;
	}
}
