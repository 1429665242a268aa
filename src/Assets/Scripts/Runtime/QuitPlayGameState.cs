/*
 * Quits the level on its first update; the quitComplete flag keeps any later update from calling
 * Quit again.
 */
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class QuitPlayGameState : BasePlayGameState
    {
        private readonly bool deleteSaveGame;
        private readonly bool toMainMenu;
        private bool quitComplete;

        public QuitPlayGameState(bool deleteSaveGame, bool toMainMenu)
        {
            this.deleteSaveGame = deleteSaveGame;
            this.toMainMenu = toMainMenu;
        }

        public override void Update(float deltaTime)
        {
            if (quitComplete)
            {
                return;
            }

            quitComplete = true;
            callback.Quit(deleteSaveGame, toMainMenu);
        }
    }
}
