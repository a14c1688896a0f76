/*
 * Plays the menu's music and sound effects through serialized audio sources, and exposes them
 * through a static instance that is set in Awake and cleared in OnDestroy. Start alternates
 * between two music clips on each menu load, using a static index, and picks one at random the
 * first time. Garage switches crossfade the ambient audio against the garage source with a single
 * tween. When the tween completes, the source that has reached near silence is stopped.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class MenuAudio : MonoBehaviour {

	/// <summary>
	/// Static so it outlives scene reloads; null until the first Start, then 0 or 1, which selects
	/// music1 or music2.
	/// </summary>
	private static int? musicIndex;

	public AudioClip music1;
	public AudioClip music2;

	public ImprovedAudioSource musicSource;
	public ImprovedAudioSource garageSource;

	public static MenuAudio instance;
	private static AmbientAudio ambient;

	/// <summary>
	/// The one crossfade in progress; each garage switch kills it before starting its own.
	/// </summary>
	private Tweener currentTween;

	public ImprovedAudioSource currencyUpSource;

	public ImprovedAudioSource gratifSource;
	public ImprovedAudioSource kaChingSource;

	public ImprovedAudioSource buttonSoundSource;

	public ImprovedAudioSource resultsRollSource;
	public ImprovedAudioSource swishSource;
	public ImprovedAudioSource woosh2Source;

	public ImprovedAudioSource winImpactSource;

	private void Awake() {
		instance = this;
		AmbientAudio.EnsureCreated();
	}

	private void Start() {
		if (musicIndex != null) {
			// Flips between the two clips: 0 becomes 1 and 1 becomes 0.
			musicIndex = musicIndex.Value != 1 ? 1 : 0;
		}
		else {
			// Integer Random.Range excludes its upper bound, so this yields 0 or 1.
			musicIndex = UnityEngine.Random.Range(0, 2);
		}

		musicSource.Clip = (musicIndex == 0) ? music1 : music2;
		musicSource.Play();
	}

	public void PlayCurrencyUp() {
		currencyUpSource.Play();

		// Ends the sound one second later through StopCurrencyUp.
		this.Reinvoke(StopCurrencyUp, 1f);
	}

	private void StopCurrencyUp() {
		currencyUpSource.Stop();
	}

	public void PlayShopGratification() {
		// Cuts off a sequence still playing, so a repeated purchase restarts both sounds from the
		// beginning.
		if (gratifSource.IsPlaying || kaChingSource.IsPlaying) {
			gratifSource.Stop();
			kaChingSource.Stop();
		}

		gratifSource.Play();
		// The ka-ching follows half a second after the gratification sound.
		this.Reinvoke(PlayKaChing, 0.5f);
	}

	public void PlayGratification() {
		gratifSource.Play();
	}

	private void PlayKaChing() {
		kaChingSource.Play();
	}

	public void PlayResultsRoll() {
		resultsRollSource.Play();
	}

	public void PlayButtonSound() {
		buttonSoundSource.Play();
	}

	public void PlaySwish() {
		swishSource.Play();
	}

	public void PlayWoosh2() {
		woosh2Source.Play();
	}

	public void PlayWinImpact() {
		winImpactSource.Play();
	}

	public void SwitchToGarage() {
		if (currentTween != null && currentTween.IsActive()) {
			// Kill(false) stops the old fade without running its OnComplete, so StopMuteSources
			// does not fire partway through the new switch.
			currentTween.Kill(false);
		}
		// Progress runs from 1 to 0 over one second, so ambient fades out while the garage volume
		// rises from 0 to 1.
		currentTween = DOTween.To(ChangeSource, 1f, 0f, 1f)
				  .OnComplete(StopMuteSources);

		garageSource.Play();
	}

	public void SwitchFromGarage() {
		if (currentTween != null && currentTween.IsActive()) {
			currentTween.Kill(false);
		}
		currentTween = DOTween.To(ChangeSource, 0f, 1f, 1f)
				  .OnComplete(StopMuteSources);

		// Ambient has to be playing before its volume climbs back from 0 to 1.
		AmbientAudio.Instance.Play();
	}

	/// <summary>
	/// Keeps the two volumes summing to 1; for example, progress 0.25 gives ambient 0.25 and garage
	/// 0.75.
	/// </summary>
	private void ChangeSource(float progress) {
		AmbientAudio.Instance.SetVolume(progress);
		garageSource.Volume = (1f - progress);
	}

	private void StopMuteSources() {
		// After SwitchFromGarage the garage volume ends at 1 - 1 = 0 and is stopped here; after
		// SwitchToGarage it ends at 1 and keeps playing.
		if (garageSource.Volume < 0.01f) {
			garageSource.Stop();
		}
		AmbientAudio.Instance.StopIfMute();
	}

	private void OnDestroy() {
		instance = null;
	}
}
