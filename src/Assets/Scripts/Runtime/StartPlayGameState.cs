/*
 * Prepares a level as play begins. It hides the main and map menus, then either rebuilds the grid
 * from a clone of the saved game for levelId, or creates a new game, generates blocks, items and
 * boosters, and saves it. Both paths make sure each of the level's one or two resource types has a
 * counter in CollectedItems. The UI parts for the time limit, swap limit and score are then shown
 * only where the level uses them. The first Update moves on either to a tutorial, for a new game
 * with an uncompleted tutorial for this level, or straight to normal play.
 */
using Assets.Scripts.Helper;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime {
  
  public class StartPlayGameState : BasePlayGameState {
    private readonly bool restore;
    private readonly string levelId;
    private readonly PlayGameMenuBinding menuBinding;


    public StartPlayGameState(bool restore, string levelId, PlayGameMenuBinding menuBinding) {
      this.restore = restore;
      this.levelId = levelId;
      this.menuBinding = menuBinding;
    }

    protected override void DoInitialize() {
      GameObject.Find("Main Menu Binding").GetComponent<MainMenuBinding>().SetInactive();
      GameObject.Find("Map Menu Binding").GetComponent<MapMenuBinding>().SetInactive();
      menuBinding.PanelPause.SetActive(false);
      menuBinding.PanelLose.SetActive(false);
      menuBinding.PanelWin.SetActive(false);

      menuBinding.UpdateBoosterText(context.Player, context.LevelDescriptor.LevelNumber, false);

      menuBinding.PlayFieldRoot.SetActive(true);

      CellType itemType1 = context.LevelDescriptor.FirstResourceType;
      CellType itemType2 = context.LevelDescriptor.SecondResourceType;

      GameData data;
      // Restoring needs both the restore flag and a save for levelId. When the save is missing,
      // the code falls through to the new-game branch.
      if (restore && context.Player.SavedGames.TryGetValue(levelId, out data)) {
        // CurrentGame is set from SerializationHelper.Clone of the saved data, not from the
        // dictionary entry itself.
        context.Player.CurrentGame = SerializationHelper.Clone<GameData>(data);
        context.GridModel.RestoreItems(context.Player.CurrentGame);

        var map = context.Player.CurrentGame.CollectedItems;

        // Missing counters for the level's resource types are added at zero, and counts already in
        // the save are kept.
        if (itemType1 != CellType.None && !map.ContainsKey(itemType1)) {
          map[itemType1] = 0;
        }

        if (itemType2 != CellType.None && !map.ContainsKey(itemType2)) {
          map[itemType2] = 0;
        }

        // When the level now has no swap limit, any swap count left in the restored game is
        // cleared to 0.
        if (context.Player.CurrentGame.SwapLimit > 0 && context.LevelSwapLimit <= 0) {
          context.Player.CurrentGame.SwapLimit = 0;
        }
      } else {
        context.Player.CurrentGame = context.Player.NewGame(levelId, context.LevelSwapLimit, context.LevelTimeLimit);
        var map = context.Player.CurrentGame.CollectedItems;

        if (itemType1 != CellType.None) {
          // In a new game each resource counter starts at zero. The method throws if the level
          // names a resource type that context.ItemTypes lacks.
          map[itemType1] = 0;
          if (!context.ItemTypes.Contains(itemType1)) {
            throw new System.Exception("can't find item type: " + itemType1);
          }
        }

        if (itemType2 != CellType.None) {
          map[itemType2] = 0;
          if (!context.ItemTypes.Contains(itemType2)) {
            throw new System.Exception("can't find item type: " + itemType2);
          }
        }

        context.GridModel.GenerateBlocks();
        context.GenerateItems();
        context.GridModel.GenerateBoosters();

        callback.SaveGame(false);
      }

      menuBinding.ProgressBarRoot.SetActive(context.LevelTimeLimit > 0f);
      // The score label is shown only for the level numbered -1.
      menuBinding.LabelScore.gameObject.SetActive(context.LevelDescriptor.LevelNumber == -1);
      menuBinding.LabelTime.gameObject.SetActive(context.LevelTimeLimit > 0f);
      context.MenuBinding.LabelSwapLimit.gameObject.SetActive(context.LevelSwapLimit > 0);
      menuBinding.ProgressBarTime.gameObject.SetActive(context.LevelTimeLimit > 0f);
      menuBinding.SpriteHint.SetActive(false);
      menuBinding.SpriteSelection.SetActive(false);

      context.UpdateResourceAmount(true);
      context.UpdateTimeProgress(true);
      context.UpdateSwapLimit(true);
    }

    public override void Update(float deltaTime) {
      if (restore) {
        // A restored game never shows a tutorial.
        callback.SetState(new PlayingPlayGameState(menuBinding));
      } else {
        foreach (var binding in menuBinding.Tutorials) {
          // Tutorials bound to other levels, or to level -1, are skipped. The loop breaks at the
          // first match that is already completed, so any later tutorials for the same level are
          // not checked and normal play starts.
          if (binding.LevelNumber != context.LevelDescriptor.LevelNumber || binding.LevelNumber == -1) continue;
          if (context.Player.CompletedTutorials.ContainsKey(binding.TutorialType)) break;
          callback.SetState(new TutorialPlayGameState(menuBinding, binding));
          return;
        }

        callback.SetState(new PlayingPlayGameState(menuBinding));
      }
    }
  }
}
