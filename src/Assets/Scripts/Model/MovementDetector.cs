/*
 * Tracks whether the player has any valid move and where to show a hint. Update runs DetectMoves
 * every 0.1 s and measures how long gridModel.WorldVersion has stayed unchanged. Only after more
 * than 10 s of that, and with hints on in the player model at construction, does CountMoves record
 * HintX and HintY. While the grid is not ready HasMoves stays true. MatchingController clears the
 * hint through ResetHint or by setting HintX and HintY to -1.
 */
using Assets.Scripts.Helper;
using GameModel;

namespace Assets.Scripts.Model
{
	public class MovementDetector
	{
		private const float DetectionTime = 0.1f;
		private const int HintDelayTime = 10;

		public bool HasMoves;
		public int HintX;
		public int HintY;

		private float detectionTime;
		/// <summary>
		/// Seconds since WorldVersion last changed; compared with HintDelayTime and reset by
		/// ResetHint.
		/// </summary>
		private float constantWorldTime;
		private long worldVersion;

		private readonly GridModel gridModel;
		private readonly CellDescriptor[][] cells;
		private readonly bool hintsEnabled;

		public MovementDetector(GridModel gridModel, CellDescriptor[][] cells)
		{
			this.gridModel = gridModel;
			this.cells = cells;
			HasMoves = true;
			HintX = HintY = -1;
			detectionTime = DetectionTime;
			worldVersion = gridModel.WorldVersion;
			hintsEnabled = SerializationHelper.PlayerModel.HintsOn;
		}

		public void Update(float deltaTime)
		{
			detectionTime -= deltaTime;
			if (detectionTime <= 0f)
			{
				detectionTime = DetectionTime;
				DetectMoves();
			}

			if (worldVersion != gridModel.WorldVersion)
			{
				constantWorldTime = 0f;
				worldVersion = gridModel.WorldVersion;
			}
			else
			{
				constantWorldTime += deltaTime;
			}
		}

		private void DetectMoves()
		{
			HasMoves = true;
			if (!gridModel.IsReady)
				return;
			HasMoves = CountMoves(true) > 0;
		}

		/// <summary>
		/// A cell counts when it is a Hyper item, or when moving it one step left, right, up or
		/// down would complete three of its type; each cell counts at most once. With
		/// useControllers false the hint fields are left untouched.
		/// </summary>
		public int CountMoves(bool useControllers)
		{
			int moveCount = 0;
			bool showHint = hintsEnabled && useControllers && constantWorldTime > HintDelayTime;
			int hyperX = -1;
			int hyperY = -1;
			if (useControllers)
				HintX = HintY = -1;
			for (int y = 0; y < GridModel.Size; y++)
			{
				for (int x = 0; x < GridModel.Size; x++)
				{
					CellType cellType = cells[y][x].CellType;
					if (!cellType.IsItem() || gridModel.IsMoveLocked(x, y))
						continue;
					if (cells[y][x].EffectType == EffectType.Hyper)
					{
						if (hyperX == -1 && hyperY == -1)
						{
							hyperX = x;
							hyperY = y;
						}

						moveCount++;
					}
					else if (CheckNeighbors(x - 1, y, x, y, cellType) || CheckNeighbors(x + 1, y, x, y, cellType))
					{
						moveCount++;
						if (useControllers && showHint)
						{
							HintX = x;
							HintY = y;
							showHint = false;
						}
					}
					else if (CheckNeighbors(x, y - 1, x, y, cellType) || CheckNeighbors(x, y + 1, x, y, cellType))
					{
						moveCount++;
						if (useControllers && showHint)
						{
							HintX = x;
							HintY = y;
							showHint = false;
						}
					}
				}
			}

			// A Hyper item is hinted only when no regular move took the hint; the first Hyper in
			// row order is used.
			if (useControllers && showHint && moveCount > 0 && hyperX != -1 && hyperY != -1)
			{
				HintX = hyperX;
				HintY = hyperY;
			}

			return moveCount;
		}

		/// <summary>
		/// (x, y) is the cell the item would move into, and windows of three around it are tested
		/// in both directions. Example: with A, A, B, A in a row and the A at index 3 moved to
		/// index 2, xWest2 and xWest1 are A, so it returns true.
		/// </summary>
		private bool CheckNeighbors(int x, int y, int originalX, int originalY, CellType cellType)
		{
			if (gridModel.IsMoveLocked(x, y))
				return false;

			CellType xWest2 = GetType(x - 2, y, originalX, originalY);
			CellType xWest1 = GetType(x - 1, y, originalX, originalY);
			CellType xEast1 = GetType(x + 1, y, originalX, originalY);
			CellType xEast2 = GetType(x + 2, y, originalX, originalY);

			if (xWest2 == cellType && xWest1 == cellType ||
				xWest1 == cellType && xEast1 == cellType ||
				xEast1 == cellType && xEast2 == cellType)
			{
				return true;
			}

			CellType yNorth2 = GetType(x, y - 2, originalX, originalY);
			CellType yNorth1 = GetType(x, y - 1, originalX, originalY);
			CellType ySouth1 = GetType(x, y + 1, originalX, originalY);
			CellType ySouth2 = GetType(x, y + 2, originalX, originalY);

			if (yNorth2 == cellType && yNorth1 == cellType ||
				yNorth1 == cellType && ySouth1 == cellType ||
				ySouth1 == cellType && ySouth2 == cellType)
			{
				return true;
			}

			return false;
		}

		private CellType GetType(int x, int y, int originalX, int originalY)
		{
			// The moving item's own cell reads as None so it cannot count itself, and Hyper cells
			// never complete a line.
			if (x < 0 || x >= GridModel.Size || y < 0 || y >= GridModel.Size || x == originalX && y == originalY ||
				cells[y][x].EffectType == EffectType.Hyper)
			{
				return CellType.None;
			}

			return cells[y][x].CellType;
		}

		public void ResetHint()
		{
			HintY = -1;
			HintX = -1;
			constantWorldTime = 0f;
		}
	}
}
