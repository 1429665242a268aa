/*
 * Shows the victory panel and closes out the level. It hides the play UI and unlocks the next
 * level. It moves the coins earned into the player's totals and grades the win with one to three
 * stars from the remaining swaps, keeping the best grade per level. Then it records stats, quits
 * the level context and saves. Earned stars appear one by one through coroutines that stop once
 * the state is destroyed or events are ignored. The Back button or back key slides the panel away
 * and calls QuitVictory.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Runtime {

  public class WinPlayGameState : BasePlayGameState {
    private readonly PlayGameMenuBinding menuBinding;
    private bool destroyed;

    public WinPlayGameState(PlayGameMenuBinding menuBinding) {
      this.menuBinding = menuBinding;
    }

    protected override void DoInitialize() {
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
      menuBinding.PanelPause.SetActive(false);
      menuBinding.PanelLose.SetActive(false);
      menuBinding.ButtonPause.SetActive(false);
      menuBinding.PanelGame.SetActive(false);
      menuBinding.PlayFieldRoot.SetActive(false);
      context.Labels.HideAll();
      context.SpriteLabels.HideAll();

      menuBinding.LabelWinReason.text =
        string.Format(MainModel.Instance.GetLocal("Victory Format"),
          context.LevelDescriptor.LevelNumber, context.LevelDescriptor.Name);
      menuBinding.PanelWin.transform.localPosition = new Vector3(0f, 1000f, 0f);
      menuBinding.PanelWin.SetActive(true);

      TweenPosition.Begin(menuBinding.PanelWin, PanelTweenDelay, Vector3.zero);
      Sounds.PlaySound("Panel Movement");
      UIEventListener.Get(menuBinding.ButtonWinBack).onClick = OnBackClicked;

      // LevelUnlocked is only ever raised, so winning an earlier level again does not lower it.
      if (context.Player.LevelUnlocked < context.LevelDescriptor.Level + 1) {
        context.Player.LevelUnlocked = context.LevelDescriptor.Level + 1;
      }

      // The game's coins are added to both Coins and CoinScore, and the game's count is then reset
      // to 0.
      context.Player.Coins += context.Player.CurrentGame.Coins;
      context.Player.CoinScore += context.Player.CurrentGame.Coins;
      context.Player.CurrentGame.Coins = 0;

      // perc is the remaining swaps divided by the level's swap limit. A level with no swap limit
      // gets 0, which gives one star.
      var perc = context.LevelSwapLimit > 0 ?
        (float)context.Player.CurrentGame.SwapLimit / context.LevelSwapLimit : 0f;

      // For example, with a limit of 20: 6 swaps left gives 0.3 and 3 stars, 5 left gives 0.25 and
      // 2 stars, and 2 left gives 0.1 and 1 star.
      var stars = perc >= 0.3f ? 3 : (perc >= 0.15f ? 2 : 1);

      int prevStars;
      // The rating is stored when the level has no record yet or the new grade beats the old one.
      if (!context.Player.LevelStars.TryGetValue(context.LevelDescriptor.Id, out prevStars) || stars > prevStars) {
        context.Player.LevelStars[context.LevelDescriptor.Id] = stars;
      }

      for (int i = 0; i < 3; ++i) {
        if (i < stars) {
          // Star i appears after the panel tween plus 0.5 s per index, then scales from 4 down to
          // 1 over 1 s.
          callback.RunLocalCoroutine(this.ShowStar(i, PanelTweenDelay + 0.5f * i, 4f, 1f, 1f));
        } else {
          // Stars that were not earned stay hidden.
          menuBinding.Stars[i].SetActive(false);
        }
      }

      context.Player.UpdateStats(
        true,
        context.Player.CurrentGame.Coins,
        context.Player.CurrentGame.TimeLimit,
        stars,
        false,
        0
      );

      context.Quit(true);
      MainModel.Instance.SaveGame();
    }

    public override void Destroy() {
      destroyed = true;
      UIEventListener.Get(menuBinding.ButtonWinBack).onClick = null;
    }

    public override void Update(float deltaTime) {
      if (callback.IsBackPressed && !ignoreEvents) {
        OnBackClicked(null);
      }
    }

    private IEnumerator ShowStar(int index, float delay, float scaleFrom, float scaleTo, float scaleTime) {
      menuBinding.Stars[index].SetActive(false);
      yield return new WaitForSeconds(delay);
      // This is checked after every wait because the coroutine can outlive the state once it is
      // destroyed or the player has left.
      if (ignoreEvents || destroyed) yield break;
      Sounds.PlaySound("Win Star");
      menuBinding.Stars[index].SetActive(true);
      var star = menuBinding.Stars[index].transform;
      var from = new Vector3(scaleFrom, scaleFrom, scaleFrom);
      var to = new Vector3(scaleTo, scaleTo, scaleTo);
      star.localScale = from;
      float time = 0f;
      while (time < scaleTime) {
        // The scale moves by the elapsed fraction of scaleTime. The assignment after the loop sets
        // the exact final size, since the loop can end before the fraction reaches 1.
        star.localScale = Vector3.Lerp(from, to, time / scaleTime);
        yield return null;
        if (ignoreEvents || destroyed) yield break;
        time += Time.deltaTime;
      }
      star.localScale = to;
    }

    private void OnBackClicked(GameObject go) {
      if (ignoreEvents) return;
      TweenPosition.Begin(menuBinding.PanelWin, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      // Setting this flag blocks repeated clicks and stops any star coroutines still running.
      ignoreEvents = true;
      callback.QuitVictory(); 
    }
  }
}
