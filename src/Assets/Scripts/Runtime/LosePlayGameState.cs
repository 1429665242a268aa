/*
 * State shown when a level is lost. It hides the game UI, slides in the lose panel with the given
 * reason and pays out part of the game's coins. It then waits for Retry or Back, from the button
 * or Escape.
 */
using UnityEngine;
using System;

using Assets.Scripts.Model;

namespace Assets.Scripts.Runtime 
{
	public class LosePlayGameState : BasePlayGameState 
	{
		private readonly PlayGameMenuBinding menuBinding;
        private readonly String reason;

        public LosePlayGameState(PlayGameMenuBinding menuBinding, String reason) 
		{
			this.menuBinding = menuBinding;
            this.reason = reason;
        }

		protected override void DoInitialize() 
		{
            // Lets the device sleep again according to its own setting.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            menuBinding.PanelPause.SetActive(false);
            menuBinding.ButtonPause.SetActive(false);
            menuBinding.PanelGame.SetActive(false);
            menuBinding.LabelLoseCoins.text = String.Format(MainModel.Instance.GetLocal("Score Format"), context.Player.CurrentGame.Score);
			menuBinding.LabelLoseCoins.gameObject.SetActive(false);

            context.MenuBinding.PlayFieldRoot.SetActive(false);

            context.Labels.HideAll();
            context.SpriteLabels.HideAll();

			menuBinding.LabelLoseReason.text = reason;

			// The panel starts 1000 units above the centre and tweens down over PanelTweenDelay;
			// both buttons slide it back up the same way.
			menuBinding.PanelLose.transform.localPosition = new Vector3(0f, 1000f, 0f);
			menuBinding.PanelLose.SetActive(true);
			TweenPosition.Begin(menuBinding.PanelLose, PanelTweenDelay, Vector3.zero);
			Sounds.PlaySound("Panel Movement");

			UIEventListener.Get(menuBinding.ButtonLoseRetry).onClick = OnRetryClicked;
			UIEventListener.Get(menuBinding.ButtonLoseBack).onClick  = OnBackClicked;
			menuBinding.LabelLoseBack.text = MainModel.Instance.GetLocal("Back Menu");

		    // The player keeps two thirds of the game's coins, rounded down (10 coins give 6). The
		    // same sum goes to Coins, the stats and CoinScore, so CurrentGame.Coins is zeroed only
		    // after all three. The fifth UpdateStats argument is true only for a timed level whose
		    // time has run out.
		    context.Player.Coins += context.Player.CurrentGame.Coins*2/3;
            context.Player.UpdateStats(false, context.Player.CurrentGame.Coins*2/3, context.Player.CurrentGame.TimeLimit, 0, context.LevelTimeLimit > 0 && context.Player.CurrentGame.TimeLimit <= 0, context.GridModel.CountBlockStats());
            context.Player.CoinScore += context.Player.CurrentGame.Coins*2/3;
            context.Player.CurrentGame.Coins = 0;
        }

		public override void Destroy() 
		{
            UIEventListener.Get(menuBinding.ButtonLoseRetry).onClick = null;
            UIEventListener.Get(menuBinding.ButtonLoseBack).onClick = null;
        }

        public override void Update(float deltaTime) 
        {
            if (callback.IsBackPressed && !ignoreEvents)
            {
                OnBackClicked(null);
            }
        }

		/// <summary>
		/// Unlike Back, Retry does not set ignoreEvents; it hands over to callback.Retry right
		/// after starting the tween.
		/// </summary>
		private void OnRetryClicked(GameObject a) 
		{
			if (ignoreEvents)
			{
				return;
			}
			TweenPosition.Begin(menuBinding.PanelLose, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
			Sounds.PlaySound("Panel Movement");
			callback.Retry();
		}

		private void OnBackClicked(GameObject a) 
		{
			if (ignoreEvents)
			{
				return;
			}
			TweenPosition.Begin(menuBinding.PanelLose, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
			Sounds.PlaySound("Panel Movement");
			// After the slide-out delay the panel is hidden and QuitPlayGameState takes over.
			SwitchAfterDelay(PanelTweenDelay, menuBinding.PanelLose, new QuitPlayGameState(true, false));
		}
	}
}
