/*
 * Holds everything kept about the player as public fields. The constructor gives every booster
 * type, with aliases counted once, a count of three and marks it activated. NewGame builds a fresh
 * GameData with the level's swap and time limits but does not store it anywhere. Update copies a
 * board into CurrentGame, so CurrentGame must be set first. UpdateStats adds one finished game to
 * the running totals.
 */
using System;
using System.Collections.Generic;

namespace GameModel
{
	/// <summary>
	/// Everything kept about the player between runs: settings, progress, saved games, boosters and
	/// totals.
	/// </summary>
	[Serializable]
	public class PlayerModel
	{
		private const int StartBoosters = 3;

		public bool MusicOn = true;
		public bool SoundOn = true;
		public bool HintsOn = true;
		public double PlayTimeSeconds;
		public bool DisabledVote;

		public int Code1;
		public int Code2;
		public int Code3;

		/// <summary>
		/// Index of the furthest open level, 0-based.
		/// </summary>
		public int LevelUnlocked;
		public Dictionary<string, int> LevelStars = new Dictionary<string, int>();
		public Dictionary<string, GameData> SavedGames = new Dictionary<string, GameData>();
		public GameData CurrentGame;

		public Dictionary<BoosterType, int> Boosters = new Dictionary<BoosterType, int>();
		public Dictionary<BoosterType, bool> ActivatedBoosters = new Dictionary<BoosterType, bool>();
		public Dictionary<TutorialType, bool> CompletedTutorials = new Dictionary<TutorialType, bool>();

		public int Coins;
		public int CoinScore;

		public int GamesWon;
		public int GamesLost;
		public int Timeouts;
		public int StarsEarned;
		public int CoinsEarned;

		public PlayerModel()
		{
			foreach (var boosterType in BoosterTools.All)
			{
				Boosters[boosterType] = StartBoosters;
				ActivatedBoosters[boosterType] = true;
			}
		}

		public GameData NewGame(string levelId, int swapLimit, float timeLimit)
		{
			return new GameData
			{
				LevelId = levelId,
				SwapLimit = swapLimit,
				TimeLimit = timeLimit
			};
		}

		/// <summary>
		/// Writes the board into the current game.
		/// </summary>
		public void Update(IGridModel gridModel)
		{
			// The board is stored row-major: on a board 3 wide, cell [y=2, x=1] lands at 2 * 3 + 1
			// = 7.
			var cells = new SerializedCell[gridModel.Height * gridModel.Width];
			for (int y = 0; y < gridModel.Height; y++)
			{
				for (int x = 0; x < gridModel.Width; x++)
				{
					cells[y * gridModel.Width + x] = gridModel[y, x];
				}
			}
			// The old array is replaced whole, so the saved size always follows the current board.
			CurrentGame.Cells = cells;
		}

		public void UpdateStats(bool victory, int coins, float timeLeft, int stars, bool timeout, int blocksLeft)
		{
			if (victory)
			{
				GamesWon++;
			}
			else
			{
				GamesLost++;
			}

			// A timeout is counted on top of the win or loss, not instead of it.
			if (timeout)
			{
				Timeouts++;
			}

			StarsEarned += stars;
			CoinsEarned += coins;
		}
	}
}
