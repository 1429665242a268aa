/*
 * Global state for playing one level. It finds the in-level bindings, builds a PlayGameContext,
 * and runs a nested chain of play states beginning with StartPlayGameState. It passes itself to
 * each play state as the IPlayGameStateCallback. Through that callback, states switch to each
 * other, save, reach sounds and labels, and leave the level by Retry, Quit or QuitVictory.
 */
using System.Collections;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PlayGlobalGameState : BaseGlobalGameState, IPlayGameStateCallback
    {
        private readonly MapLevelDescriptor descriptor;
        /// <summary>
        /// Passed to StartPlayGameState; true when the level resumes a saved game.
        /// </summary>
        private readonly bool restore;
        private BasePlayGameState state;
        private PlayGameMenuBinding menuBinding;

        public PlayGlobalGameState(MapLevelDescriptor descriptor, bool restore)
        {
            this.descriptor = descriptor;
            this.restore = restore;
        }

        public override void PostInitialize()
        {
            menuBinding = GameObject.Find("Game Menu Binding").GetComponent<PlayGameMenuBinding>();
            Context = new PlayGameContext(callback.Player, descriptor, menuBinding);
            SetState(new StartPlayGameState(restore, descriptor.Id, menuBinding));
        }

        public override void Destroy()
        {
            // Setting null destroys the current play state without starting another, before the
            // coroutines stop and the UI is hidden.
            SetState(null);
            Context.LocalCoroutineRunner.StopAllCoroutines();
            menuBinding.SetInactive();
        }

        public override void Update(float deltaTime)
        {
            if (state != null)
            {
                state.Update(deltaTime);
            }
        }

        public PlayGameContext Context { get; private set; }

        /// <summary>
        /// The new state is initialized before the old one's Destroy runs, and null on either side
        /// is skipped.
        /// </summary>
        public void SetState(BasePlayGameState state)
        {
            BasePlayGameState oldState = this.state;
            this.state = state;
            if (state != null)
            {
                state.Initialize(this);
            }
            if (oldState != null)
            {
                oldState.Destroy();
            }
        }

        /// <summary>
        /// Copies the grid into the player model and stores the current game under the level's Id,
        /// where the map looks for saved games. It then persists the player.
        /// </summary>
        public void SaveGame(bool force)
        {
            callback.Player.Update(Context.GridModel);
            callback.Player.SavedGames[descriptor.Id] = callback.Player.CurrentGame;
            callback.SaveGame();
        }

        public void ReportScoreFromGame()
        {
        }

        public Sounds Sounds
        {
            get
            {
                return callback.Sounds;
            }
        }
        public LabelPool Labels
        {
            get
            {
                return callback.Labels;
            }
        }

        public void RunLocalCoroutine(IEnumerator coroutine)
        {
            Context.LocalCoroutineRunner.StartCoroutine(coroutine);
        }
        public void Retry()
        {
            Context.LocalCoroutineRunner.StopAllCoroutines();
            // Context.Quit(true) runs before the save, and the new state has restore false, so the
            // retry starts a fresh game of the same level.
            Context.Quit(true);
            callback.SaveGame();
            SwitchAfterDelay(PanelTweenDelay, new PlayGlobalGameState(descriptor, false));
        }
        public void Quit(bool deleteSaveGame, bool toMainMenu)
        {
            Context.LocalCoroutineRunner.StopAllCoroutines();
            Context.Quit(deleteSaveGame);
            callback.SaveGame();
            // The cast gives both branches of the conditional a common type.
            SwitchAfterDelay(PanelTweenDelay, toMainMenu ? new MainMenuState() : (BaseGlobalGameState)new MapMenuGlobalState());
        }

        public void QuitVictory()
        {
            // Unlike Quit, it calls neither Context.Quit nor a save.
            SwitchAfterDelay(PanelTweenDelay, new MapMenuGlobalState());
        }

        bool IPlayGameStateCallback.IsBackPressed
        {
            get
            {
                return IsBackPressed;
            }
        }
    }
}
