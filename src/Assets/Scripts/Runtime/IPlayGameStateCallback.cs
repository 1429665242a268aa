/*
 * Play states use it to reach the shared play context, switch state, save with an optional force,
 * report score, run coroutines, and retry or quit, optionally deleting the save.
 */
using Assets.Scripts.Model;

namespace Assets.Scripts.Runtime
{
	public interface IPlayGameStateCallback
	{
		PlayGameContext Context { get; }

		void SetState(BasePlayGameState state);

		void SaveGame(bool force);
		void ReportScoreFromGame();

		Sounds Sounds { get; }
		Helper.LabelPool Labels { get; }

		void RunLocalCoroutine(System.Collections.IEnumerator coroutine);
		bool IsBackPressed { get; }

		void Retry();
		void Quit(bool deleteSaveGame, bool toMainMenu);
		void QuitVictory();
	}
}
