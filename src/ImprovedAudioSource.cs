/*
 * Wraps an AudioSource so that its played volume follows the options volume for its type, music or
 * sound. Init runs once, from Awake or from an earlier direct call. It stores the inspector volume
 * as a base and subscribes to the matching options event. The final volume is always recomputed
 * from base, options and local factor, so none of them overwrites another.
 */
using UnityEngine;

/// <summary>
/// Utilities for the default unity AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ImprovedAudioSource : MonoBehaviour {
  public AudioType type;

  private AudioSource source;

  private float baseVolume;
  private float optionsVolume;
  private float volumeFactor = 1.0f;

  private bool initialized;

  private void Awake() {
    Init();
  }

  public void Init() {
    if (!initialized) {
      if (!source) {
        source = GetComponent<AudioSource>();
      }

      // Captured only once; later changes to source.volume from outside are replaced on the next
      // refresh.
      baseVolume = source.volume;

      if (type == AudioType.Music) {
        optionsVolume = Options.MusicVolume;
        Options.MusicVolumeChangedEvent += VolumeChanged;
      }
      else {
        optionsVolume = Options.SoundVolume;
        Options.SoundVolumeChangedEvent += VolumeChanged;
      }

      RefreshVolume();

      initialized = true;
    }
  }

  public void Play() {
    source.Play();
  }

  public void Pause() {
    source.Pause();
  }

  public AudioClip Clip {
    set {
      source.clip = value;
    }
    get {
      return source.clip;
    }
  }

  ///<summary>
  /// Set this to alter the volume of this source. Value from 0 to 1.
  ///</summary>
  public float Volume {
    get {
      return volumeFactor;
    }

    set {
      volumeFactor = value;
      RefreshVolume();
    }
  }

  public bool IsPlaying {
    get {
      return source.isPlaying;
    }
  }

  public AudioSource Source {
    get {
      return source;
    }
  }

  /// <summary>
  /// Stop playing, and revert to beginning of clip.
  /// </summary>
  public void Stop() {
    source.Stop();
  }

  void VolumeChanged() {
    optionsVolume = type == AudioType.Music ? Options.MusicVolume : Options.SoundVolume;
    RefreshVolume();
  }

  void RefreshVolume() {
    // Example: base 0.8, options 0.5, Volume 0.5 give 0.8 * 0.5 * 0.5 = 0.2.
    source.volume = baseVolume * optionsVolume * volumeFactor;
  }

  public void Cleanup() {
    // Picks the event by type, the same way Init chose it when subscribing.
    if (type == AudioType.Music) {
      Options.MusicVolumeChangedEvent -= VolumeChanged;
    }
    else {
      Options.SoundVolumeChangedEvent -= VolumeChanged;
    }
  }

  void OnDestroy() {
    Cleanup();
  }
}
