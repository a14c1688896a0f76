/*
 * Runs one drag race scene: on Start it loads Race.current (or builds a debug race), places the
 * start and finish lines for the quarter or half track variant, and sets up the player and an
 * optional opponent in one SimRace, whose car slots 0 and 1 back the visible cars. Once StartRace
 * switches autorace on, Update turns frame time into fixed simulation ticks. It then copies each
 * sim car's position into its Racer, moves the models, switches end cameras and checks for the
 * player's finish. On finish, an unfinished opponent's time is estimated on a cloned simulation,
 * ties are broken, and results are written to the Race before an overlay plays. Quit and restart
 * go through RaceForfeited, while a lost connection in versus races goes through QuitByDisconnect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Extensions.Printables;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RaceControl : MonoBehaviour {
	/// <summary>
	/// Captured from Race.current in LoadCurrentRace; setup, results and scene loading all read
	/// from it.
	/// </summary>
	private Race race;

	[Serializable]
	public class Racer {
		public CarHolder car;
		public string carId;
		public string name;
		public CarParams carParams;
		public int rating;

		public float distance;
		public float lastDistance;
		public float progress;
		public int time;

		public bool finished;
		public float finishSpeed;
		public int? timeTo60 = null;
		public int? timeTo100 = null;

		public Racer() { }

		/// <summary>
		/// Copies only the car, the distances, progress, finished and the time-to-speed values;
		/// carId, name, carParams, rating, time and finishSpeed keep their defaults.
		/// </summary>
		public Racer(Racer racer) {
			car = racer.car;
			distance = racer.distance;
			lastDistance = racer.lastDistance;
			progress = racer.progress;
			finished = racer.finished;
			timeTo60 = racer.timeTo60;
			timeTo100 = racer.timeTo100;
		}

		/// <summary>
		/// Shift counts and the perfect start come from the CarHolder; the timing fields are the
		/// ones filled by ProcessRacer or EstimateOpponentTime.
		/// </summary>
		public Race.Result GetRaceResult() {
			return new Race.Result() {
				perfectShifts = car.GetPerfectShiftCount(),
				perfectStart = car.HadPerfectStart(),
				earlyShifts = car.GetEarlyShiftCount(),
				lateShifts = car.GetLateShiftCount(),
				finishSpeed = finishSpeed,
				timeMillis = time,
				timeTo60Millis = timeTo60,
				timeTo100Millis = timeTo100
			};
		}
	}

	[Serializable]
	public class TrackVariant {
		public float worldCoordStart;
		public float worldCoordEnd;
		public float distance;

		[NonSerialized]
		public float worldDistance;

		public TrackVariant() { }

		public void CalcWorldDistance() {
			// Abs makes the length independent of direction, e.g. start 100 and end -300 give 400.
			worldDistance = Math.Abs(worldCoordStart - worldCoordEnd);
		}
	}

	public TrackVariant quarterVariant;
	public TrackVariant halfVariant;
	/// <summary>
	/// Chosen in LoadCurrentRace; any distance other than Quarter uses halfVariant.
	/// </summary>
	TrackVariant currentTrackVariant;

	public enum State {
		NotStarted,
		Revving,
		Started,
		Finished,
		Stopped
	}
	public State state;

	public RaceUI ui;

	public Racer player;
	public Racer opponent;
	/// <summary>
	/// True when the race data has no opponent; guards every opponent update and result.
	/// </summary>
	bool isSoloRace;

	public RaceCameraControl cameraControl;

	public bool isPaused;
	/// <summary>
	/// Stays false until the intro cameras finish, or until the loader hides when there is no
	/// camera control; RaceWillEnd sets it false again.
	/// </summary>
	bool pausable;

	public Transform startLine;
	public Transform finishLine;

	public RoadTextureSwapper roadTextureSwapper;
	/// <summary>
	/// Set the first time either racer enters endCameraDistance, so the close-finish check runs
	/// only once.
	/// </summary>
	bool endCameraEvenFinishPassed;
	/// <summary>
	/// Ensures that only one end camera switch, and one ending sound, happens per race.
	/// </summary>
	bool switchedToEndCam;

	int mapTier;

	public ImprovedAudioSource unevenEndingAudio;
	public ImprovedAudioSource evenEndingAudio;

	public bool ignoreCloseEndCam;

	public static event Action<bool> PausedEvent;

	RaceFinishedOverlay finishedOverlay;
	bool autoraceOn;
	bool autoracePaused;
	/// <summary>
	/// Holds simulated time not yet ticked, always less than one TimeStep after Update. It is used
	/// to interpolate positions and the live race time between ticks.
	/// </summary>
	FInt autoraceTime;

	[SerializeField]
	private SimRace simRace = new SimRace();

	public DebugRaceAsset debugRaceAsset;

	/// <summary>
	/// Once set, a disconnect or an app resume no longer aborts a versus race.
	/// </summary>
	bool raceWillEnd;
	public static event Action WillEndEvent;

	void Awake() {
		Global.Init();
		ui.SetInputActive(false);
		// Subscribed in Awake so the loader's hide notification cannot be missed; removed in
		// OnDestroy.
		RaceLoader.LoaderHidden += LoaderHidden;
	}

	void Start() {
		Global.LateInit();

		// Must run before ui.SetCar and the camera setup, because it spawns and configures the
		// cars.
		LoadCurrentRace();

		SetState(State.NotStarted);

		ui.SetCar(player.car);
		if(cameraControl) {
			cameraControl.control = this;
		}

		AmbientAudio.EnsureCreated();
		if(SceneManager.GetActiveScene().name.Contains("Carrier")) {
			AmbientAudio.Instance.SetForCarrier();
		}

		HandleLoader();

		// timeScale is global across scenes and Pause sets it to 0, so it is reset here.
		Time.timeScale = 1;

		Resources.UnloadUnusedAssets();

		// Created up front and hidden until the race finishes or is quit.
		finishedOverlay = RaceFinishedOverlay.Create(race.RaceVariant == RaceVariant.Daily);
		finishedOverlay.SetActive(false);
	}

	void LoadCurrentRace() {
		// With no current race, for example when the scene is opened on its own, a debug race is
		// built from debugRaceAsset using the sim's time step.
		if(Race.current == null) {
			debugRaceAsset.RefreshForRaceTimestep(simRace.TimeStep);
			Race.SetDebug(debugRaceAsset.CreateRaceData(1), debugRaceAsset.playerCarParams.Clone());
		}

		race = Race.current;
		var distance = race.raceData.distance;
		currentTrackVariant = distance == RaceDistance.Quarter ? quarterVariant : halfVariant;

		currentTrackVariant.CalcWorldDistance();

		if(startLine) {
			startLine.SetLocalPositionZ(currentTrackVariant.worldCoordStart);
		}
		if(finishLine) {
			finishLine.SetLocalPositionZ(currentTrackVariant.worldCoordEnd);
		}

		if(cameraControl) {
			if(startLine) {
				cameraControl.SetupStartCam(startLine.position);
			}
			cameraControl.SetupEndCam(player.car.transform, currentTrackVariant.worldCoordEnd);
		}

		// An explicit override wins over the race's tier for the visuals.
		mapTier = race.raceData.mapTierOverride ?? race.raceData.Tier;

		SetupRacers();

		// The half distance is exactly twice the quarter distance: 80468 = 2 × 40234.
		simRace.SetTargetDistanceInCentimeters(distance == RaceDistance.Quarter ? 40234 : 80468);

		ui.SetTime(0);

		if(cameraControl) {
			// Maps power to a multiplier from 1.0 down to 0.55: power 200 or less gives 1.0, 1400
			// or more gives 0.55, and 800 gives (1 − 0.5) × 0.45 + 0.55 = 0.775.
			cameraControl.SetStartChaseMult(((1f - Mathf.InverseLerp(200, 1400, player.carParams.Stats.power)) * 0.45f) + 0.55f);
		}
	}

	/// <summary>
	/// Without a RaceLoader instance, LoaderHidden still runs after 1 s, so input and cameras start
	/// anyway.
	/// </summary>
	void HandleLoader() {
		if(RaceLoader.instance) {
			RaceLoader.instance.GameLoadedAfterDelay(1f);
		} else {
			this.Invoke(LoaderHidden, 1f);
		}
	}

	void LoaderHidden() {
		ui.SetSkipColliderActive(true);
		ui.SetInputActive(true);
		if(cameraControl) {
			cameraControl.PlayCameras();
		} else {
			// With no intro cameras, IntroCamerasFinished never runs, so pausing is enabled here
			// instead.
			pausable = true;
		}
	}

	public void SkipIntroCameras() {
		if(cameraControl) {
			cameraControl.SkipIntroCams();
		}
	}

	public void IntroCamerasFinished() {
		pausable = true;

		ui.FadeFromBlack();
		ui.SetSkipColliderActive(false);
		// Multiplayer races start the countdown on their own after 5 s instead of waiting for the
		// player.
		if(IsMultiplayerRace()) {
			ui.Invoke("ManualStartCountdown", 5f);
		}
	}

	/// <summary>
	/// Keeps the UI in step with the state; StartRace assigns Revving directly, so the UI is not
	/// told about that state.
	/// </summary>
	void SetState(State state) {
		this.state = state;
		ui.SetForRaceState(state);
	}

	void SetupRacers() {
		SetupPlayer();
		SetupOpponent();
	}

	void SetupPlayer() {
		CarParams p = race.playerCarParams;

		CarColorPreset color = p.GetColor();
		if(race.isDebug && debugRaceAsset && debugRaceAsset.usePlayerColorOverride) {
			color = debugRaceAsset.playerColorOverride;
		}

		CarData d = CarManager.Instance.GetCar(p.id);

		// Slot 0 is the player and slot 1 the opponent; ProcessRacer and the finish queries use
		// the same indices.
		simRace.SetupCar(0, p.GetEngineParams());
		player.car.SetSimCar(simRace.cars[0]);

		// Daily races use the model override from DailyRaceData and the police setup, without
		// colour, decal or part groups.
		if(race.RaceVariant != RaceVariant.Daily) {
			player.car.SpawnModel(d.id, d.modelId);
			player.car.SetupModel(color, p.decalId, mapTier, d.tier, p.GetDecalColor());

			if(d.HasPartGroups()) {
				// Uses the car's default part group when none is saved.
				player.car.SetupModelPartGroups(p.id, !string.IsNullOrEmpty(p.partGroupId) ? p.partGroupId : d.GetDefaultPartGroupId());
			}
		} else {
			DailyRaceData drd = race.raceData as DailyRaceData;
			player.car.SpawnModel(d.id, drd.carModelOverride);
			player.car.SetupModel(mapTier, d.tier);
			player.car.SetupForPolice();
		}

		player.car.SetupAudio(p.upgradeLevels.nitro);

		player.carId = p.id;
		player.carParams = p;
		player.car.tier = d.tier;
		player.name = PlayerData.Name;

		player.car.SetPosition(currentTrackVariant.worldCoordStart);
		// Forwarded to the static PlayerGearShiftedEvent; unsubscribed in OnDestroy.
		player.car.simCar.GearShiftStartEvent += OnPlayerGearShifted;
	}

	void SetupOpponent() {
		var o = race.raceData.GetOpponent();

		if(o != null) {
			Opponent opp = race.opponent;

			CarColorPreset color = opp.currentColor;
			if(opp.carParams.IsColorRandom()) {
				int chance = 0;
				// Random-colour opponents are re-rolled while their colour is the same object as
				// the player's, at most 10 times: chance is checked from 0 through 9, and the test
				// fails at 10.
				while((object)color == (object)race.playerCarParams.GetColor() && chance++ < 10) {
					opp.RefreshColor();
					color = opp.currentColor;
				}
			}
			if(race.isDebug && debugRaceAsset && debugRaceAsset.useOpponentColorOverride) {
				color = debugRaceAsset.opponentColorOverride;
			}

			CarParams oppParams = opp.GetCarParams();
			CarData d = CarManager.Instance.GetCar(opp.carParams.id);
			simRace.SetupCar(1, oppParams.GetEngineParams());
			opponent.car.SetSimCar(simRace.cars[1]);
			opponent.car.SpawnModel(d.id, d.modelId);
			opponent.car.SetupModel(color, opp.currentDecal, mapTier, d.tier, opp.carParams.GetDecalColor());
			opponent.car.SetupAudio(opp.carParams.upgradeLevels.nitro);
			opponent.car.SetupForAI();

			if(d.HasPartGroups()) {
				// Opponents without a saved part group get a random one.
				opponent.car.SetupModelPartGroups(opp.carParams.id, !string.IsNullOrEmpty(opp.carParams.partGroupId) ? opp.carParams.partGroupId : d.partGroups.GetRandom().id);
			}

			opponent.carParams = oppParams;
			if(opp.useReplay) {
				// The replay gets its own copy of the input frames list.
				opponent.car.simCar.SetReplayMode(new List<CarInputFrame>(opp.replayInputFrames));
			}
			opponent.car.tier = d.tier;

			opponent.name = opp.Name;

			opponent.car.SetPosition(currentTrackVariant.worldCoordStart);

			isSoloRace = false;
		} else {
			isSoloRace = true;
		}
	}

	/// <summary>
	/// Ticking starts here. The state stays Revving until Update sees the sim phase become Racing.
	/// </summary>
	public void StartRace() {
		autoraceOn = true;
		simRace.StartRace();
		this.state = State.Revving;
	}

	public void CountdownStarted() {
		if(cameraControl) {
			cameraControl.CountdownStarted();
		}
	}

	public void CountdownAlmostFinished() {
		if(cameraControl) {
			cameraControl.RaceWillStart();
		}
	}

	private void RacingPhaseStarted() {
		SetState(State.Started);
		player.car.RaceStarted();
		if(!isSoloRace) {
			opponent.car.RaceStarted();
		}
		if(cameraControl) {
			cameraControl.StartChasingMainCam();
		}
	}

	/// <summary>
	/// The order matters: ticks run first, then the phase check and racer updates, so the camera
	/// and finish checks see this frame's distances.
	/// </summary>
	void Update() {
		if(state == State.NotStarted) {
			return;
		}

		if(!simRace.IsTimestepValid()) {
			return;
		}

		// Fixed-step accumulator. If TimeStep were 0.02 and a frame took 0.05, two ticks would run
		// and 0.01 would be carried to the next frame.
		if(autoraceOn && !autoracePaused) {
			autoraceTime += FInt.Create(Time.deltaTime);
			while(autoraceTime >= simRace.TimeStep) {
				autoraceTime -= simRace.TimeStep;
				simRace.Tick();
			}
		}

		if(state == State.Revving && simRace.phase == SimRace.Phase.Racing) {
			RacingPhaseStarted();
		}

		ProcessRacer(0, player);
		RefreshRacerPosition(player);

		if(!isSoloRace) {
			ProcessRacer(1, opponent);
			RefreshRacerPosition(opponent);
		}

		CheckForMapBlur();

		CheckEndCameras();

		CheckForFinish();
	}

	void RefreshRacerPosition(Racer racer) {
		// Places the model between the start and finish coordinates by progress.
		racer.car.SetPosition(Helper.ULerp(currentTrackVariant.worldCoordStart, currentTrackVariant.worldCoordEnd, racer.progress));
	}

	void CheckForMapBlur() {
		// Swaps the road texture once, the first time the player goes faster than 20.
		if(roadTextureSwapper && !roadTextureSwapper.swapped && player.car.Speed > 20f) {
			roadTextureSwapper.SwapTexture();
		}
	}

	void CheckForFinish() {
		// Only the player's finish ends the race; an opponent still driving gets an estimated
		// time.
		if(state != State.Finished && player.finished) {
			if(!isSoloRace && !opponent.finished) {
				EstimateOpponentTime();
			}
			RaceFinished();
		}
	}


	void CheckEndCameras() {
		if(cameraControl && !switchedToEndCam) {
			// The remaining distance times 1609 is compared with the camera's range settings.
			bool playerInRange = (currentTrackVariant.distance - player.distance) * 1609 < cameraControl.endCameraDistance;
			bool opponentInRange = (currentTrackVariant.distance - opponent.distance) * 1609 < cameraControl.endCameraDistance;

			if(!endCameraEvenFinishPassed) {
				if(playerInRange || opponentInRange) {
					if(!ignoreCloseEndCam) {
						endCameraEvenFinishPassed = true;

						// Close finish: when the gap between the racers is under
						// endCameraDistanceDelta at the moment either racer first enters range,
						// the shared end camera and the even audio play.
						if(Mathf.Abs(player.distance - opponent.distance) * 1609 < cameraControl.endCameraDistanceDelta) {
							switchedToEndCam = true;
							cameraControl.SwitchToEndCam();
							if(evenEndingAudio) {
								evenEndingAudio.Play();
							}

							RaceWillEnd();
						}
					}
				}
			}

			// Otherwise the alternate end camera starts once the player alone is within
			// endCameraSoloDistance.
			bool playerInSoloRange = (currentTrackVariant.distance - player.distance) * 1609 < cameraControl.endCameraSoloDistance;
			if(playerInSoloRange && !switchedToEndCam) {
				switchedToEndCam = true;
				cameraControl.SwitchToAltEndCam();
				if(unevenEndingAudio) {
					// audio sync
					unevenEndingAudio.Invoke(unevenEndingAudio.Play, 0.052f);
				}

				RaceWillEnd();
			}
		}
	}

	/// <summary>
	/// Marks the start of the end sequence: pausing is disabled, and the versus disconnect handling
	/// stops quitting.
	/// </summary>
	void RaceWillEnd() {
		ui.RaceWillEnd();
		pausable = false;
		raceWillEnd = true;

		if(WillEndEvent != null) {
			WillEndEvent();
		}
	}

	void EstimateOpponentTime() {
		// Works on a clone so the live simulation is not advanced. It ticks until racer 1
		// finishes.
		SimRace simRaceClone = simRace.Clone();

		while(!simRaceClone.IsRacerFinished(1)) {
			simRaceClone.Tick();
		}

		opponent.finished = true;
		opponent.finishSpeed = Mathf.FloorToInt(simRaceClone.GetFinishSpeed(1));
		opponent.time = simRaceClone.GetFinishTime(1);

		var time = simRaceClone.GetTimeToSpeed(1, (FInt)60);
		// A time of zero or less means the speed was never reached, so the value stays null.
		if(time > 0) {
			opponent.timeTo60 = time;
		}
		time = simRaceClone.GetTimeToSpeed(1, (FInt)100);
		if(time > 0) {
			opponent.timeTo100 = time;
		}
	}

	public int GetTotalRaceTime() {
		// totalTime is in seconds; multiplying by 1000 gives whole milliseconds.
		return (simRace.totalTime * 1000).ToInt();
	}

	public int GetPlayerRaceTime() {
		if(state != State.Started) {
			return player.time;
		}

		if(!player.finished) {
			// While the player is racing, the live time includes the untickled remainder in
			// autoraceTime, so it advances smoothly between ticks.
			return simRace.GetRaceTime(autoraceTime);
		} else {
			return player.time;
		}
	}

	public void ForceRaceWon() {
		if(state != State.Finished) {
			// Fixed times of 20000 and 21000 ms make the winner test in RaceFinished choose the
			// player; ForceRaceLost swaps them.
			player.time = 20000;
			opponent.time = 21000;
			RaceFinished();
		}
	}

	public void ForceRaceLost() {
		if(state != State.Finished) {
			opponent.time = 20000;
			player.time = 21000;
			RaceFinished();
		}
	}

	public void RaceFinished() {
		SetState(State.Finished);

		// The tie is broken first, so the strict less-than test below always has one winner.
		if(player.time == opponent.time) {
			ResolveEqualTimes();
		}

		SimCarReplay replay = GenerateRacerReplay(player);
		var raceResult = player.GetRaceResult();
		raceResult.replay = replay;
		race.SetPlayerResult(raceResult);

		if(!isSoloRace) {
			race.SetOpponentResult(opponent.GetRaceResult());
		}

		// A solo race always counts as a win.
		bool isPlayerWinner = isSoloRace || player.time < opponent.time;
		ui.SetInputActive(false);
		ui.SetForFinished(isPlayerWinner);

		if(player.car.HadPerfectRun()) {
			AchievementManager.Instance.AddPerfectRace();
		}

		if(isPlayerWinner) {
			finishedOverlay.PlayForWin(null, 1f);
		} else {
			// During the tutorial's first opponent race, a loss shows a retry popup instead of the
			// overlay. The post-increment compares the old count, so with a limit of 3, the first
			// three losses retry and the fourth plays the loss overlay.
			if(TutorialManager.Instance.Step == TutorialStep.InitialOpponentRace && TutorialManager.Instance.timesFailedOpponentRace++ < GameData.instance.tutorialData.maxStreetRaceRetries) {
				ui.ShowTutorialPopup("tutorial_opponent_try_again");
				ui.SuppressFade();
				Destroy(finishedOverlay.gameObject);
			} else {
				finishedOverlay.PlayForLoss(null, 1f);
			}
		}
	}

	/// <summary>
	/// Packs the racer's recorded inputs, time and car descriptor into a version-1 replay.
	/// </summary>
	SimCarReplay GenerateRacerReplay(Racer racer) {
		return new SimCarReplay() {
			version = 1,
			carDescriptor = racer.carParams.GetDescriptor(),
			raceDistance = race.raceData.distance,
			time = racer.time,
			inputs = racer.car.simCar.inputFrames.ToArray(),
			playerName = racer.name,
			rating = racer.carParams.Rating
		};
	}

	/// <summary>
	/// Records both results and marks the race forfeited. restart spends fuel and reloads the map
	/// instead of showing the quit overlay.
	/// </summary>
	public void RaceForfeited(bool restart = false) {
		SetState(State.Finished);

		if(player.time == opponent.time) {
			ResolveEqualTimes();
		}

		race.SetPlayerResult(player.GetRaceResult());
		race.SetOpponentResult(opponent.GetRaceResult());
		race.forfeited = true;

		ui.SetInputActive(false);

		if(restart) {
			Destroy(finishedOverlay.gameObject);

			PlayerData.TrySpendingFuel(race.raceData.fuelCost, true);
			Race.SetRestart();
			// A boosted car stays boosted on restart only if a mechanic race is left; that race is
			// spent and a power boost is added.
			if(Race.current.playerCarParams.isBoosted) {
				Race.current.playerCarParams.isBoosted = PlayerData.MechanicRaces > 0;
				if(PlayerData.MechanicRaces > 0) {
					ProfileData.AddPowerBoost();
					PlayerData.SpendMechanicRace();
					Race.current.playerCarParams.isBoosted = true;
				} else {
					Race.current.playerCarParams.isBoosted = false;
				}
			}
			RaceLoader.LoadMap();
		} else {
			finishedOverlay.PlayForQuit(null, 1f);
		}
	}

	/// <summary>
	/// Adds 1 ms to the loser. The higher floored finish speed wins, and equal speeds are a coin
	/// flip. For example, both at 12000 with speeds 150 and 148 leaves the opponent at 12001.
	/// </summary>
	void ResolveEqualTimes() {
		if(player.finishSpeed == opponent.finishSpeed) {
			if(UnityEngine.Random.Range(0, 2) == 0) {
				player.time += 1;
			} else {
				opponent.time += 1;
			}
		} else if(player.finishSpeed > opponent.finishSpeed) {
			opponent.time += 1;
		} else {
			player.time += 1;
		}
	}

	void ProcessRacer(int index, Racer racer) {
		Car car = simRace.cars[index];

		// Reads the position at the leftover accumulator time, so models move smoothly between
		// ticks.
		racer.distance = car.GetPositionAfter(autoraceTime.ToFloat()) / 1609f;
		racer.progress = racer.distance / currentTrackVariant.distance;

		if(!racer.finished) {
			// Because of the else, at most one threshold is recorded per frame, so the time to 100
			// is recorded at least one frame after the time to 60.
			if(racer.timeTo60 == null && car.Speed > 60) {
				racer.timeTo60 = simRace.GetTimeToSpeed(index, (FInt)60);
			} else if(racer.timeTo100 == null && car.Speed > 100) {
				racer.timeTo100 = simRace.GetTimeToSpeed(index, (FInt)100);
			}

			// Finish data is captured once, because finished stops further updates.
			if(simRace.IsRacerFinished(index)) {
				racer.finished = true;
				racer.finishSpeed = Mathf.FloorToInt(simRace.GetFinishSpeed(index));
				racer.time = simRace.GetFinishTime(index);
			}
		}
	}

	void OnPlayerGearShifted(int currentGear, Car.ShiftType shiftType) {
		PlayerGearShiftedEvent(currentGear, shiftType);
	}

	/// <summary>
	/// Starts with an empty handler, so invoking it without subscribers does not throw.
	/// </summary>
	public static event Action<int, Car.ShiftType> PlayerGearShiftedEvent = (gn, st) => {};

	public void LoadMenu() {
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		// Only a finished boss race goes to AfterBossLoader; a boss race left any other way
		// returns to the menu.
		if(race.RaceVariant == RaceVariant.Boss && state == State.Finished) {
			SceneManager.LoadSceneAsync("AfterBossLoader");
		} else SceneManager.LoadSceneAsync("Menu");
	}

	public bool debugGUI = true;

	string GetTag() {
		return "[RaceControl] ";
	}

	public bool CanPause() {
		// Multiplayer races can never be paused.
		return pausable && state != State.Finished && !IsMultiplayerRace();
	}

	public void Pause() {
		if(pausable) {
			if(PausedEvent != null) {
				PausedEvent(true);
			}

			// Freezing both timeScale and the accumulator stops the sim from catching up all at
			// once on resume.
			Time.timeScale = 0;
			isPaused = true;
			autoracePaused = true;
		}
	}

	/// <summary>
	/// Runs whatever pausable is, so the quit and restart paths always restore timeScale.
	/// </summary>
	public void Unpause() {
		if(PausedEvent != null) {
			PausedEvent(false);
		}

		Time.timeScale = 1;
		isPaused = false;
		autoracePaused = false;
	}

	public bool IsMultiplayerRace() {
		return IsOldMultiplayerRace() || Race.current.RaceVariant == RaceVariant.Versus;
	}

	public bool IsOldMultiplayerRace() {
		return MultiplayerController.CanUseMultiplayer(Race.current.RaceVariant);
	}

	public void QuitToMain() {
		RaceForfeited();
		Unpause();
	}

	public void QuitToShop() {
		RaceForfeited();
		Race.current.quitToShop = true;
		Unpause();
	}

	/// <summary>
	/// Stops ticking and flags the race without writing racer results, then opens the network error
	/// menu.
	/// </summary>
	public void QuitByDisconnect() {
		autoraceOn = false;

		Race.current.forfeited = true;
		Race.current.quitByDisconnect = true;
		ui.SetInputActive(false);

		NetworkErrorMenuLoader.Create();
	}

	public void RestartRace() {
		RaceForfeited(true);
		Unpause();
	}

	void OnEnable() {
		Connectivity.networkStateChange += ConnectionStateChanged;
	}

	void OnDisable() {
		Connectivity.networkStateChange -= ConnectionStateChanged;
	}

	void ConnectionStateChanged(bool connected) {
		// Losing the connection in a versus race quits it, unless the end sequence has already
		// begun.
		if(!connected && Race.current.RaceVariant == RaceVariant.Versus && !raceWillEnd) {
			QuitByDisconnect();
		}
	}


	void OnApplicationPause(bool pauseStatus) {
		if(Race.current != null) {
			// Returning from the background during a versus race counts as a disconnect. Going to
			// the background pauses the race and shows the pause UI where pausing is allowed.
			if(!pauseStatus && Race.current.RaceVariant == RaceVariant.Versus) {
				if(!raceWillEnd) {
					QuitByDisconnect();
				}
			} else if(pauseStatus && CanPause()) {
				Pause();
				ui.ShowPause();
			}
		}
	}

	void OnDestroy() {
		RaceLoader.LoaderHidden -= LoaderHidden;

		// The static gear-shift subscription is removed so the destroyed controller is no longer
		// called; the null checks cover a car that was never set up.
		if(player != null && player.car != null && player.car.simCar != null) {
			player.car.simCar.GearShiftStartEvent -= OnPlayerGearShifted;
		}
	}

	/// <summary>
	/// Writes both racers' replays to a timestamped text file under persistentDataPath; Ticks keeps
	/// file names unique.
	/// </summary>
	void CreateRaceLogFile() {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("Race at: " + DateTime.Now.ToString());
		sb.AppendLine();
		sb.AppendLine();

		FillRaceLogPlayer(sb, player);
		FillRaceLogPlayer(sb, opponent);

		string path = System.IO.Path.Combine(Application.persistentDataPath, "race" + DateTime.Now.Ticks + ".txt");
		System.IO.File.WriteAllText(path, sb.ToString());
	}

	void FillRaceLogPlayer(StringBuilder sb, Racer racer) {
		// A missing racer writes a placeholder instead of throwing.
		if(racer == null) {
			sb.Append("No racer");
			return;
		}

		Car simCar = racer.car.simCar;
		sb.AppendLine("Car " + simCar.index + " / " + racer.name);
		SimCarReplay replay = GenerateRacerReplay(racer);
		sb.AppendLine();
		sb.AppendLine("Full replay:\n" + replay.ToJson(true));
		sb.AppendLine();
		sb.AppendLine("=======");
		sb.AppendLine();
		sb.AppendLine("TSV row:\n" + replay.ToTSV());
		sb.AppendLine();
		sb.AppendLine("=======");
		sb.AppendLine();
		sb.AppendLine(simCar.IsReplaying
			? "Is replaying from:\n" + simCar.GetReplayInputs().ToPrintableString(PrintDir.Vertical)
			: "Is not replaying");
		sb.AppendLine();
		sb.AppendLine("======================");
		sb.AppendLine();


		sb.AppendLine();
		sb.AppendLine();
	}
}
