/*
 * Wraps an AudioSource so volume is scaled by the source's authored volume and the options volume,
 * and so Resume restarts only a clip that was playing when paused.
 */
using UnityEngine;

public class CarAudioSource : MonoBehaviour
{
	public AudioSource source;
	private bool isPaused = false;


	public float Volume{
		get{ return source.volume; }
		// Example: authored volume 0.8, value 1 and options volume 0.5 give 0.4, clamped to 0..1;
		// the getter returns that final volume, not value.
		set{ source.volume = Mathf.Clamp01(baseVolume * value * Options.SoundVolume); }
	}

	public bool Looping{
		get{ return source.loop; }
		set{ source.loop = value; }
	}

	public float Pitch{
		get{return source.pitch; }
		set{source.pitch = value; }
	}

	public bool IsPlaying{
		get{ return source.isPlaying; }
	}

	public float ClipLength{
		get{ return source.clip.length; }
	}

	private float baseVolume = 1;

	void Awake(){
		if(source == null){
			source = GetComponent<AudioSource>();
		}
		// Has to run before Volume is set, because the setter multiplies by baseVolume.
		baseVolume = source.volume;

		Volume = 1;
	}

	public void Play(){
		source.Play();
		isPaused = false;
	}

	public void Pause(){
		// Remembers whether the source was actually playing so Resume won't start a stopped clip.
		isPaused = source.isPlaying;
		source.Pause();
	}

	public void Resume(){
		if(isPaused){
			source.Play();
		}
	}

	public void Stop(){
		source.Stop();
	}

	public void SetClip(AudioClip clip){
		source.clip = clip;
	}
}
