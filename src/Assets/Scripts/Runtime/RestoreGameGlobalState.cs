/*
 * Shows a panel asking whether to continue or restart one level. The panel slides down from
 * y=1000, and its Continue, Restart and Back buttons are wired up. Each choice, and the back key,
 * slides the panel back up and then, after PanelTweenDelay, switches to a play state or to the map
 * menu. Continue asks to resume only when the player has a saved game under that level's id.
 * Restart always passes false.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime {
  public class RestoreGameGlobalState : BaseGlobalGameState {
    private readonly MapMenuBinding menuBinding;
    private readonly int levelIndex;

    public RestoreGameGlobalState(MapMenuBinding menuBinding, int levelIndex) {
      this.menuBinding = menuBinding;
      this.levelIndex = levelIndex;
    }

    public override void PostInitialize() {
      menuBinding.PanelRestoreGame.transform.localPosition = new Vector3(0f, 1000f, 0f);
      TweenPosition.Begin(menuBinding.PanelRestoreGame, PanelTweenDelay, Vector3.zero);
      Sounds.PlaySound("Panel Movement");
      menuBinding.PanelRestoreGame.SetActive(true);
      // levelIndex is zero-based, so index 0 is shown to the player as level 1 in the localized
      // text.
      menuBinding.LabelRestoreGameInfo.text = string.Format(MainModel.Instance.GetLocal("Restart Format"), levelIndex + 1);
      UIEventListener.Get(menuBinding.ButtonRestoreGameContinue).onClick = OnContinueClicked;
      UIEventListener.Get(menuBinding.ButtonRestoreGameRestart).onClick = OnRestartClicked;
      UIEventListener.Get(menuBinding.ButtonRestoreGameBack).onClick = OnBackClicked;
    }

    public override void Destroy() {
      menuBinding.PanelRestoreGame.SetActive(false);
      UIEventListener.Get(menuBinding.ButtonRestoreGameContinue).onClick = null;
      UIEventListener.Get(menuBinding.ButtonRestoreGameRestart).onClick = null;
    }

    public override void Update(float deltaTime) {
      // This runs every frame, and the back key leads to the map menu the same way the Back button
      // does.
      if (ignoreEvents || !IsBackPressed) return;
      TweenPosition.Begin(menuBinding.PanelRestoreGame, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      SwitchAfterDelay(PanelTweenDelay, new MapMenuGlobalState());
    }

    private void OnContinueClicked(GameObject go) {
      if (ignoreEvents) return;
      // The flag is set before the switch is scheduled, so a second click during the tween returns
      // at the check above.
      ignoreEvents = true;
      TweenPosition.Begin(menuBinding.PanelRestoreGame, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      var level = callback.Map.Content[levelIndex];
      // The second argument is true only when SavedGames holds an entry for this level's id, so a
      // level with no save starts as a new game.
      SwitchAfterDelay(PanelTweenDelay, new PlayGlobalGameState(level, callback.Player.SavedGames.ContainsKey(level.Id)));
    }

    private void OnRestartClicked(GameObject go) {
      if (ignoreEvents) return;
      TweenPosition.Begin(menuBinding.PanelRestoreGame, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      var level = callback.Map.Content[levelIndex];
      // This passes false whatever saves exist, so the level does not resume from a saved game.
      SwitchAfterDelay(PanelTweenDelay, new PlayGlobalGameState(level, false));
    }

    private void OnBackClicked(GameObject go) {
      if (ignoreEvents) return;
      TweenPosition.Begin(menuBinding.PanelRestoreGame, PanelTweenDelay, new Vector3(0f, 1000f, 0f));
      Sounds.PlaySound("Panel Movement");
      SwitchAfterDelay(PanelTweenDelay, new MapMenuGlobalState());
    }
  }
}
