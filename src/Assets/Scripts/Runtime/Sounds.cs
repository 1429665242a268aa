/*
 * Plays sound effects and looping music, looked up by id from the SoundBinding array set in the
 * inspector. Start builds the id map and the per-group cooldowns, then polls once a second until a
 * player model exists before it creates the two AudioSources. FixedUpdate keeps the sources in
 * step with the player's music and sound settings and counts down every group's cooldown. A clip
 * plays only once its group's cooldown is at or below zero. The static PlaySound overloads route
 * through MainModel.Instance.Sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime {
  [Serializable]
  public class SoundBinding {
    public string Id;
    public string Group;
    public AudioClip Clip;
    /// <summary>
    /// Delay is the number of seconds the whole group stays silent after this clip plays.
    /// </summary>
    public float Delay;
    /// <summary>
    /// DelayBetween is not used here and is only handed out by GetDelayBetween.
    /// </summary>
    public float DelayBetween;
  }

  public class Sounds : MonoBehaviour {
    public SoundBinding[] SoundBinding;
    public AudioClip Music;

    private PlayerModel playerModel;
    private bool musicOn;
    private bool soundOn;
    private AudioSource musicSource;
    private AudioSource soundSource;

    public Dictionary<string, SoundBinding> SoundMap;
    private Dictionary<string, float> delayMap;
    private HashSet<string> groups;

    private IEnumerator Start() {
      SoundMap = new Dictionary<string, SoundBinding>();
      delayMap = new Dictionary<string, float>();
      groups = new HashSet<string>();

      foreach (var sb in SoundBinding) {
        // Dictionary.Add throws on a duplicate Id. Bindings that share a group just reset that
        // group's cooldown to 0.
        SoundMap.Add(sb.Id, sb);
        delayMap[sb.Group] = 0f;
        groups.Add(sb.Group);
      }

      playerModel = SerializationHelper.PlayerModel;
      while (playerModel == null) {
        yield return new WaitForSeconds(1f);
        playerModel = SerializationHelper.PlayerModel;
      }

      soundOn = playerModel.SoundOn;
      soundSource = gameObject.AddComponent<AudioSource>();
      // Sound is muted through volume, so PlayOneShot calls still run but are silent.
      soundSource.volume = soundOn ? 1 : 0;
       
      musicOn = playerModel.MusicOn;
      musicSource = gameObject.AddComponent<AudioSource>();
      musicSource.priority = 0;
      musicSource.clip = Music;
      musicSource.volume = 0.5f;
      musicSource.loop = true;
      if (musicOn) musicSource.Play();
    }

    private void FixedUpdate() {
      if (playerModel == null && (playerModel = SerializationHelper.PlayerModel) == null)
        return;
      // soundSource exists only after Start has finished waiting for the player model. FixedUpdate
      // can pick up playerModel earlier, but it stays idle until then.
      if (soundSource == null) return;

      if (musicOn != playerModel.MusicOn) {
        musicOn = playerModel.MusicOn;
        if (musicOn) musicSource.Play();
        else musicSource.Stop();
      }

      if (soundOn != playerModel.SoundOn) {
        soundOn = playerModel.SoundOn;
        soundSource.volume = soundOn ? 1 : 0;
      }

      foreach (var group in groups) {
        // Cooldowns keep falling below zero, and any value at or below 0 lets the group play. For
        // example, Delay 0.2 with fixedDeltaTime 0.02 blocks the group for 10 fixed steps.
        delayMap[group] -= Time.fixedDeltaTime;
      }
    }

    private void DoPlaySound(SoundBinding sb) {
      if (delayMap[sb.Group] > 0) return;
      soundSource.PlayOneShot(sb.Clip);
      delayMap[sb.Group] = sb.Delay;
    }

    private void DoPlaySound(string id) {
      // An unknown id throws KeyNotFoundException from the dictionary indexer.
      DoPlaySound(SoundMap[id]);
    }

    public static void PlaySound(SoundBinding sb) {
      MainModel.Instance.Sounds.DoPlaySound(sb);
    }

    public static void PlaySound(string id) {
      // A null or empty id is ignored, so callers can pass an unset sound id.
      if (string.IsNullOrEmpty(id)) return;
      MainModel.Instance.Sounds.DoPlaySound(id);
    }

    public float GetDelayBetween(string id) {
      SoundBinding binding;
      // Unlike PlaySound, an unknown id returns 0 here instead of throwing.
      return SoundMap.TryGetValue(id, out binding) ? binding.DelayBetween : 0f;
    }
  }
}
