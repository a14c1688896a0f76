/*
 * Plays looping ambience and crossfades between a normal ambient source and a carrier source. The
 * first use of Instance spawns the _Ambient prefab, starts it with the carrier silent and keeps it
 * across scene loads. SetForCarrier and Reset act only when the mode actually changes. Each starts
 * a fade sequence tagged with a shared id.
 */
using UnityEngine;
using DG.Tweening;

public class AmbientAudio : MonoBehaviour {

	private static AmbientAudio instance;
	public static AmbientAudio Instance
	{ 
		get
		{ 
			EnsureCreated ();
			return instance;
		}
	}

	public static void EnsureCreated()
	{
		if (instance == null) {
			Create ();
		}
	}

	private static void Create()
	{
		instance = CreationHelper.Spawn<AmbientAudio> ("Prefabs/_Ambient");
		instance.Init ();
		DontDestroyOnLoad(instance.gameObject);
	}

	public ImprovedAudioSource ambientSource, carrierSource;

	private bool isCarrier;

	private void Init()
	{
		carrierSource.Init ();
		carrierSource.Volume = 0;
	}

	public void Play()
	{
		ambientSource.Play ();
	}

	public void SetVolume(float vol)
	{
		ambientSource.Volume = vol;
	}

	public void StopIfMute()
	{
		if (ambientSource.Volume < 0.01f) {
			ambientSource.Stop ();
		}
		if (carrierSource.Volume < 0.01f) {
			carrierSource.Stop ();
		}
	}

	public void Stop()
	{
		ambientSource.Stop ();
	}

	public void Reset()
	{
		if (isCarrier) {
			isCarrier = false;
			// Killing the tagged sequence stops a half-finished fade in the other direction, and
			// the new fade starts from the current volumes.
			DOTween.Kill ("ambient_fade_tween");
			ambientSource.Play ();
			// The steps run one after the other. For 1 second the carrier fades to 0, then for 1
			// second the ambient rises to 1, and then StopIfMute stops whichever source is below
			// 0.01.
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("ambient_fade_tween");
			seq.Append (DOTween.To(x => carrierSource.Volume = x, carrierSource.Volume, 0, 1));
			seq.Append (DOTween.To(x => ambientSource.Volume = x, ambientSource.Volume, 1, 1));
			seq.OnComplete (new TweenCallback (StopIfMute));
		}
	}

	public void SetForCarrier()
	{
		if (!isCarrier) {
			isCarrier = true;
			DOTween.Kill ("ambient_fade_tween");
			carrierSource.Play ();
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("ambient_fade_tween");
			seq.Append (DOTween.To(x => ambientSource.Volume = x, ambientSource.Volume, 0, 1));
			seq.Append (DOTween.To(x => carrierSource.Volume = x, carrierSource.Volume, 1, 1));
			seq.OnComplete (new TweenCallback (StopIfMute));
		}
	}
		
}
