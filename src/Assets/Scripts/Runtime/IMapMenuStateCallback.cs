/*
 * Map menu states use it to switch state, run coroutines, read back presses, start a level by
 * index, return to the main menu, save, and find style items.
 */
using Assets.Scripts.Model;
using GameModel;

namespace Assets.Scripts.Runtime
{
	public interface IMapMenuStateCallback
	{
		void SetState(BaseMapMenuState state);
		void RunLocalCoroutine(System.Collections.IEnumerator coroutine);

		bool IsBackPressed { get; }
		PlayerModel Player { get; }

		void StartGame(int levelIndex, bool restore);
		void GotoMainMenu();
		void SaveGame();
		
		Sounds Sounds { get; }

		GameStyleItem FindItem(int levelIndex, CellType cellType);
		GameStyleItem FindBooster(int levelIndex, BoosterType boosterType);
	}
}
