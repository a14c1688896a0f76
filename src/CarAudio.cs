/*
 * Plays a car's sounds: CarAudioSource wrappers for nitro, gear shift, wheelspin and exhaust, plus
 * an engine loop driven through Fabric.SoundPack.Engine under eventName. Init must run first,
 * since it picks the nitro clip and decides whether the engine loop is used at all. Each frame
 * Update eases currentRpm toward the value given to SetRPM and sends rpm and load to the engine
 * event. Start subscribes to RaceControl pause and race-end events and OnDestroy removes them, so
 * pausing stops nitro, siren and engine and resuming restarts them.
 */
using UnityEngine;
using Fabric;

public class CarAudio : MonoBehaviour
{

	public CarAudioSource nitroSource;
	public CarAudioSource gearShiftSource;
	public CarAudioSource wheelspinSource1;
	public CarAudioSource wheelspinSource2;
	public CarAudioSource exhaustSource;


	private float currentRpm = 0;
	public bool useEngine = false;
	public float rpmSmooth;

	private float currentLoad = 0;
	public float loadSmooth;

	public AnimationCurve soundOutCurve;
	public float soundOutTime;

	public AudioClip[] exhaustClips;

	private float targetRpm = 1000;
	private float baseRPM = 0;
	private float multRPM = 1;
	public string eventName = "V8";

	private ImprovedAudioSource siren;

	public void Init(int nitroLevel, int engineVariant = 1)
	{
		AudioClip clip = null;

		// A nitroLevel above 1 picks the three-second clip and 1 picks the two-second one; 0 or
		// below loads nothing, so nitroSource keeps whatever clip it already had.
		if(nitroLevel > 1){
			clip = Resources.Load<AudioClip>("Sounds/snd_nitro3sec");
		}else if(nitroLevel > 0){
			clip = Resources.Load<AudioClip>("Sounds/snd_nitro2sec");
		}

		if(clip)
			nitroSource.SetClip(clip);

		// The engine loop needs both the inspector flag and sound enabled in options; once false
		// here it stays false for this component.
		useEngine = useEngine && Options.SoundEnabled;
		if(useEngine){
			Fabric.SoundPack.Engine.Start(eventName);
			currentRpm = 0;
			currentLoad = 0;
			// Maps engine rpm to sound rpm: at 1000 rpm variant 1 gives 1000*0.8+200 = 1000, any
			// other variant gives 1000*0.6+1900 = 2500.
			if (engineVariant == 1) {
				baseRPM = 200;
				multRPM = 0.8f;
			} else {
				baseRPM = 1900;
				multRPM = 0.6f;
			}
		}
	}

	void Update(){
		if(useEngine){
			currentRpm += (targetRpm - currentRpm)*rpmSmooth;
			// Load grows while rpm lags its target: a 500 gap gives (5+1)*0.6 = 3.6, a settled rpm
			// gives 0.6, and a falling rpm drops it below 0.6.
			float targetLoad = (((targetRpm - currentRpm) * 0.01f) + 1.0f) * 0.6f;
			currentLoad += (targetLoad - currentLoad) * loadSmooth;
			// Slow motion lowers the sound rpm, but never below 60% because timeScale is clamped
			// to 0.6..1.
			Fabric.SoundPack.Engine.SetRPM(eventName, UnityEngine.Mathf.Clamp(UnityEngine.Time.timeScale, 0.6f, 1) * (currentRpm * multRPM + baseRPM));
			Fabric.SoundPack.Engine.SetLoad(eventName, currentLoad);
		}
	}

	public void StartNitro(){
		nitroSource.Play();
	}

	public void PlayGearShift(){
		gearShiftSource.Play();
	}

	public void PlayWheelspin2(){
		wheelspinSource2.Play();
	}

	public void PlayExhaust(){
		if(exhaustSource){
			exhaustSource.SetClip(exhaustClips.GetRandom());
			exhaustSource.Play();
		}
	}

	public void OnPause(bool paused){
		if(paused){
			nitroSource.Pause();
			if(siren){
				siren.Pause();
			}
			if(useEngine){
				Fabric.SoundPack.Engine.Stop(eventName);
			}
		}else{
			nitroSource.Resume();
			if(siren){
				siren.Play();
			}
			if(useEngine){
				Fabric.SoundPack.Engine.Start(eventName);
			}
		}
	}

	public void SetRPM(float rpm){
		targetRpm = rpm;
	}

	public void SpawnSiren(){
		siren = CreationHelper.SpawnLocal<ImprovedAudioSource>("Prefabs/SirenAudio", transform);
		siren.Play();
	}

	void Start(){
		RaceControl.WillEndEvent += RaceWillEnd;
		RaceControl.PausedEvent += OnPause;
	}

	void OnDestroy(){
		RaceControl.WillEndEvent -= RaceWillEnd;
		RaceControl.PausedEvent -= OnPause;
	}

	public void RaceWillEnd(){
		if(useEngine){
			Fabric.SoundPack.Engine.SetVolume(eventName, 0);
		}
	}
}
