/*
 * Loads a Unity scene by name, then hands control to a given global state. PostInitialize starts a
 * coroutine that waits PanelTweenDelay of real time and forces a garbage collection before it sets
 * loadStarted. Update then clears the shader cache and calls LoadLevel, and on a later frame, once
 * loading is done, it switches to the stored state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Runtime {

  public class SwitchLevelMenuBinding : MonoBehaviour {
    public GameObject Panel;
    public GameObject Background;
  }

  public class SwitchLevelState : BaseGlobalGameState {
    private readonly string name;
    private readonly BaseGlobalGameState state;
    private bool loadStarted;
    private bool loadCompleted;

    public SwitchLevelState(string name, BaseGlobalGameState state) {
      this.name = name;
      this.state = state;
    }

    public override void PostInitialize() {
      callback.RunCoroutine(LoadAfterDelay());
    }

    private IEnumerator LoadAfterDelay() {
      // Real time is used, so Time.timeScale does not stretch or shrink this wait.
      var end = Time.realtimeSinceStartup + PanelTweenDelay;
      while (Time.realtimeSinceStartup < end) yield return null;
      GC.Collect();
      loadStarted = true;
    }

    public override void Update(float deltaTime) {
      if (Application.isLoadingLevel) return;
      if (!loadStarted) return;

      // loadCompleted is set right after LoadLevel is called. The switch happens on a later
      // Update, once Application.isLoadingLevel is false.
      if (loadCompleted) {
        callback.SetState(state);
        return;
      }

      Handheld.ClearShaderCache();
      Application.LoadLevel(name);
      loadCompleted = true;
    }
  }
}
