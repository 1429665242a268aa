/*
 * Shows one tutorial over a locked playfield: swaps are blocked, the pause button is hidden, and
 * only this tutorial's content is visible while its panel slides in. The Money, TimeAmount and
 * HorizontalLine tutorials each add three of the matching booster before the booster labels are
 * refreshed. The OK button or the back key marks the tutorial completed, saves, slides the panel
 * away and switches to normal play after the tween. The matching controller keeps updating all the
 * while.
 */
using Assets.Scripts.Model;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime {
  public class TutorialPlayGameState : BasePlayGameState {
    private readonly PlayGameMenuBinding menuBinding;
    private readonly TutorialBinding tutorialBinding;

    public TutorialPlayGameState(PlayGameMenuBinding menuBinding, TutorialBinding tutorialBinding) {
      this.menuBinding = menuBinding;
      this.tutorialBinding = tutorialBinding;
    }

    protected override void DoInitialize() {
      context.GridModel.ItemSwapLocked = true;

      menuBinding.SpriteHint.SetActive(false);
      menuBinding.SpriteSelection.SetActive(false);
      menuBinding.ButtonPause.SetActive(false);
      menuBinding.PanelGame.SetActive(true);

      menuBinding.PanelTutorial.SetActive(true);
      menuBinding.PanelTutorial.transform.localPosition = new Vector3(0f, 1000f, -20f);
      TweenPosition.Begin(menuBinding.PanelTutorial, PanelTweenDelay, new Vector3(0f, -35f, -20f));
      Sounds.PlaySound("Panel Movement");

      // Every tutorial content is hidden first, so only the chosen one stays visible.
      foreach (var binding in menuBinding.Tutorials) binding.Content.SetActive(false);
      tutorialBinding.Content.SetActive(true);
      UIEventListener.Get(menuBinding.ButtonTutorialOk).onClick = OnOkClicked;

      if (tutorialBinding.TutorialType == TutorialType.Money) {
        // This grant happens on each entry to this state, and StartPlayGameState enters it only
        // while the tutorial is not yet completed.
        context.Player.Boosters[BoosterType.MoneyDigit] += 3;
      }

      if (tutorialBinding.TutorialType == TutorialType.TimeAmount) {
        context.Player.Boosters[BoosterType.Time] += 3;
      }

      if (tutorialBinding.TutorialType == TutorialType.HorizontalLine) {
        context.Player.Boosters[BoosterType.HorizontalLine] += 3;
      }

      // Unity's object truth test is false when Boosters is unset or destroyed, which skips the
      // booster UI.
      if (menuBinding.Boosters) {
        menuBinding.Boosters.TweenBoosterRemove.enabled = false;
        menuBinding.Boosters.SpriteBoosterRemoveBackground.color = Color.white;
        menuBinding.UpdateBoosterText(context.Player, context.LevelDescriptor.LevelNumber, true);
      }
    }

    private void OnOkClicked(GameObject go) {
      if (ignoreEvents) return;
      // The tutorial is marked completed before saving, so the save records it and
      // StartPlayGameState will not show it again.
      context.Player.CompletedTutorials[tutorialBinding.TutorialType] = true;
      callback.SaveGame(true);
      TweenPosition.Begin(menuBinding.PanelTutorial, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      SwitchAfterDelay(PanelTweenDelay, menuBinding.PanelTutorial, new PlayingPlayGameState(menuBinding));
    }

    public override void Update(float deltaTime) {
      context.MatchingController.Update(deltaTime);
      // The back key acts the same as pressing OK.
      if (!ignoreEvents && callback.IsBackPressed) {
        OnOkClicked(null);
      }
    }

    public override void Destroy() {
      UIEventListener.Get(menuBinding.ButtonTutorialOk).onClick = null;
    }
  }
}
