/*
 * Pause screen inside a running level. On entry it saves the game, sets Time.timeScale to 0, hides
 * the play field and labels, and slides the pause panel in with Resume, Rate and Quit buttons.
 * Resume and Quit set the time scale back to 1 and slide the panel out. They then switch to
 * PlayingPlayGameState or QuitPlayGameState.
 */
using Assets.Scripts.Helper;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PausePlayGameState : BasePlayGameState
    {
        private readonly PlayGameMenuBinding menuBinding;

        public PausePlayGameState(PlayGameMenuBinding menuBinding)
        {
            this.menuBinding = menuBinding;
        }
        
        protected override void DoInitialize()
        {
            callback.SaveGame(false);

            // Time scale 0 freezes scaled game time until Resume or Quit sets it back to 1.
            Time.timeScale = 0.0f;
            // Lets the device sleep while paused; PlayingPlayGameState sets NeverSleep again on
            // return.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            GameModel.PlayerModel player = context.Player;
            // After more than an hour of total play time (3600 s), and while voting is not
            // disabled, the rate button pulses up to 1.15 scale and back.
            if (player.PlayTimeSeconds > 60d * 60d && !player.DisabledVote)
            {
                TweenScale.Begin(menuBinding.ButtonRate, 1.0f, new Vector3(1.15f, 1.15f, 1.0f)).style = UITweener.Style.PingPong;
            }

            // The rate button is hidden altogether once voting is disabled.
            menuBinding.ButtonRate.SetActive(!player.DisabledVote);

            context.MenuBinding.PlayFieldRoot.SetActive(false);
            menuBinding.PanelGame.SetActive(false);

            context.Labels.HideAll();
            context.SpriteLabels.HideAll();

            menuBinding.ButtonPause.SetActive(false);

            menuBinding.PanelPause.transform.localPosition = new Vector3(0.0f, 1000.0f, 0.0f);
            menuBinding.PanelPause.SetActive(true);
            TweenPosition.Begin(menuBinding.PanelPause, PanelTweenDelay, Vector3.zero);
            Sounds.PlaySound("Panel Movement");

            UIEventListener.Get(menuBinding.ButtonResume).onClick = OnResumeClicked;
            UIEventListener.Get(menuBinding.ButtonRate).onClick = OnRateClicked;
            UIEventListener.Get(menuBinding.ButtonQuit).onClick = OnQuitClicked;
        }

        public override void Destroy()
        {
            UIEventListener.Get(menuBinding.ButtonResume).onClick = null;
            UIEventListener.Get(menuBinding.ButtonRate).onClick = null;
            UIEventListener.Get(menuBinding.ButtonQuit).onClick = null;
        }

        public override void Update(float deltaTime)
        {
            // A back press while paused quits instead of resuming.
            if (callback.IsBackPressed && !ignoreEvents)
            {
                OnQuitClicked(null);
            }
        }

        private void OnResumeClicked(GameObject a)
        {
            if (ignoreEvents)
            {
                return;
            }

            Time.timeScale = 1.0f;
            TweenPosition.Begin(menuBinding.PanelPause, PanelTweenDelay, new Vector3(0.0f, 1000.0f, 0.0f));
            Sounds.PlaySound("Panel Movement");

            // The play state that resumes gets the same bindings, and it hooks the pause button
            // again in its own DoInitialize.
            SwitchAfterDelay(PanelTweenDelay, menuBinding.PanelPause, new PlayingPlayGameState(menuBinding));
        }

        private void OnRateClicked(GameObject a)
        {
            if (ignoreEvents)
            {
                return;
            }

            RateHelper.Rate(context.Player);
        }

        private void OnQuitClicked(GameObject a)
        {
            if (ignoreEvents)
            {
                return;
            }

            TweenPosition.Begin(menuBinding.PanelPause, PanelTweenDelay, new Vector3(0.0f, 1000.0f, 0.0f));
            Sounds.PlaySound("Panel Movement");
            Time.timeScale = 1.0f;
            // Leaves for the main menu with deleteSaveGame false, after the save made in
            // DoInitialize.
            SwitchAfterDelay(PanelTweenDelay, menuBinding.PanelPause, new QuitPlayGameState(false, true));
        }
    }
}
