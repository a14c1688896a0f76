/*
 * Connects a simulation Car with its visuals. Input calls go straight to the sim car, and each
 * frame Update copies its RPM, nitro state and speed onto the CarModel and CarAudio. Forwarding
 * members such as Speed and ShiftUp need SetSimCar to have run first. The SetupModel calls do
 * nothing unless SpawnModel produced a model. The shift-event subscription moves with each
 * SetSimCar and is dropped in OnDestroy.
 */
using UnityEngine;

// A car in the race scene: drives its sim car's input and shows the sim car's state on its model and audio.
public class CarHolder : MonoBehaviour
{
	/// <summary>
	/// Set only through SetSimCar, so the shift subscription always follows it.
	/// </summary>
	public Car simCar { get; private set; }
	public int tier { get; set; }

	public Transform modelAnchor;
	public CarAudio carAudio;
	public int engineSoundVariant = 1;
	public float wheelRotationFactor = 77f;

	CarModel model;
	bool isPolice;
	bool nitroShown;

	public float Speed { get { return simCar.Speed.ToFloat(); } }
	public int GearNum { get { return simCar.GearNum; } }
	public int MaxGear { get { return simCar.MaxGear; } }
	public Car.ShiftType CurrentPotentialShiftType { get { return simCar.CurrentPotentialShiftType; } }
	public bool IsShifting { get { return simCar.IsShifting; } }
	public bool HasNitro { get { return simCar.HasNitroInstalled; } }
	public bool NitroOn { get { return simCar.NitroOn; } }
	public float NitroCurrentTime { get { return simCar.NitroCurrentTime; } }

	public void SetSimCar(Car car)
	{
		// Unsubscribing the old car stops a replaced sim car from still triggering this holder's
		// shift animation and sounds.
		if (simCar != null)
		{
			simCar.GearShiftStartEvent -= OnGearShifted;
		}
		simCar = car;
		simCar.GearShiftStartEvent += OnGearShifted;
	}

	public void SpawnModel(string carId, string modelId)
	{
		model = CarModel.Spawn(modelId);
		if (model)
		{
			// Falls back to the holder's own transform when no anchor is set.
			model.transform.parent = modelAnchor ? modelAnchor : transform;
			model.transform.ResetLocal();
		}
	}

	public void SetupModel(CarColorPreset color, string decalId, int mapTier, int carTier, Color decalColor)
	{
		if (model)
		{
			model.SetForRace(mapTier);
			model.Setup(color, decalId, true);
			model.SetDecalColor(decalColor);
			model.SetPlate(carTier);
		}
	}

	public void SetupModel(int mapTier, int carTier)
	{
		if (model)
		{
			model.SetForRace(mapTier);
			model.Setup();
			model.SetPlate(carTier);
		}
	}

	public void SetupModelPartGroups(string carId, string partGroupId)
	{
		if (model)
		{
			model.SetExtraPartGroup(partGroupId);
		}
	}

	public void SetupAudio(int nitroLevel)
	{
		// Falls back to a CarAudio in the children when none is assigned; with neither, audio
		// setup is skipped.
		if (!carAudio)
		{
			carAudio = GetComponentInChildren<CarAudio>();
		}
		if (carAudio)
		{
			carAudio.Init(nitroLevel, engineSoundVariant);
			// SetupForPolice has to run before this for the siren to be spawned.
			if (isPolice)
			{
				carAudio.SpawnSiren();
			}
		}
	}

	public void SetupForAI()
	{
		simCar.SetupForAI();
	}

	public void SetupForPolice()
	{
		isPolice = true;
	}

	public void SetPosition(float z)
	{
		transform.SetLocalPositionZ(z);
	}

	public void RaceStarted()
	{
		if (model)
		{
			model.AnimateForStart();
		}
		if (carAudio && simCar.HasWheelspin)
		{
			carAudio.PlayWheelspin2();
		}
	}

	public bool ShiftUp()
	{
		return simCar.ShiftUp();
	}

	public void StartNitro()
	{
		simCar.StartNitro();
	}

	public void SetThrottle(bool throttle)
	{
		simCar.SetThrottle(throttle);
	}

	// A holder without a sim car (no opponent in a solo race) has no shifts to count.
	public int GetPerfectShiftCount() { return simCar != null ? simCar.GetPerfectShiftCount() : 0; }
	public int GetEarlyShiftCount() { return simCar != null ? simCar.GetEarlyShiftCount() : 0; }
	public int GetLateShiftCount() { return simCar != null ? simCar.GetLateShiftCount() : 0; }
	public bool HadPerfectStart() { return simCar != null && simCar.HadPerfectStart(); }
	public bool HadPerfectRun() { return simCar != null && simCar.HadPerfectRun(); }

	void OnGearShifted(int gear, Car.ShiftType shiftType)
	{
		if (model)
		{
			model.AnimateForGearShift();
		}
		if (carAudio)
		{
			carAudio.PlayGearShift();
			carAudio.PlayExhaust();
		}
	}

	void Update()
	{
		if (simCar == null)
		{
			return;
		}

		if (carAudio)
		{
			carAudio.SetRPM(simCar.RPM);
		}

		// Acts only on changes of nitro state, so the nitro start sound plays once per activation,
		// not every frame.
		if (simCar.NitroOn != nitroShown)
		{
			nitroShown = simCar.NitroOn;
			if (nitroShown && carAudio)
			{
				carAudio.StartNitro();
			}
			if (model)
			{
				if (nitroShown) model.EnableNitro(); else model.DisableNitro();
			}
		}

		if (model)
		{
			if (!simCar.IsRaceStarted)
			{
				// Before the start the model follows revving. Example: RPM 3500 of a MaxRPM of
				// 7000 gives 0.5.
				float rpmProgress = Mathf.Clamp01(simCar.RPM / (float)simCar.MaxRPM);
				if (simCar.IsRevvingUp) model.AnimateForRevUp(rpmProgress); else model.AnimateForRevDown(rpmProgress);
			}
			// Wheel turn per frame scales with speed and frame time; for example, speed 10 × 77 ×
			// 0.02 s gives 15.4.
			model.RotateWheels(Speed * wheelRotationFactor * Time.deltaTime, simCar.HasWheelspin);
			model.SetEnvSpeed(Speed);
		}
	}

	void OnDestroy()
	{
		// Drops the subscription so the sim car no longer calls back into a destroyed holder.
		if (simCar != null)
		{
			simCar.GearShiftStartEvent -= OnGearShifted;
		}
	}
}
