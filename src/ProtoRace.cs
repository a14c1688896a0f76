/*
 * Runs a prototype race on SimRace. Start initialises globals across frames, sets up the player
 * and opponent cars from a debug asset, and puts every car under AI. Update converts frame time
 * into fixed simulation ticks, then places each mock transform along x from its car's position.
 * OnGUI offers start, pause, stepping and reset buttons, and shows the rev countdown and race
 * time.
 */
using UnityEngine;
using System.Collections;
using System;

using Random = UnityEngine.Random;
using ZFix=EvviVanFPLib.Fix;

using FFloat   = EvviVanFPLib.FFloat;
using FLong    = EvviVanFPLib.FLong;
using FVector2 = EvviVanFPLib.FVector2;
using FVector3 = EvviVanFPLib.FVector3;


public class ProtoRace : MonoBehaviour
{
	[SerializeField]
	private SimRace	simRace	= new SimRace();
	public DebugRaceAsset debugRaceAsset;

	public bool autoRace	= false;
	private bool paused		= false;
	private FInt autoRaceTime = FInt.ZeroF;

	public Transform startObject;
	public Transform quarterObject;
	public Transform halfObject;

	public Transform[] carMocks;

	private bool initialized = false;

	public FInt rawr;
	public long rawr2;
	public GameObject testPrimitive;

	/// <summary>
	/// Each yield waits one frame, so LateInit runs a frame after Init, and car setup runs a frame
	/// after that. Update does nothing until initialized is set.
	/// </summary>
	private IEnumerator Start()
	{
		Global.Init();
		yield return null;
		Global.LateInit();
		yield return null;
		debugRaceAsset.RefreshForRaceTimestep(simRace.TimeStep);
		simRace.SetupCars(new CarEngineParams[]{
			debugRaceAsset.playerCarParams.GetEngineParams(),
			debugRaceAsset.opponent.GetEngineParams()});
		simRace.SetAllAI();
		
		simRace.revvingTime = 3;
		initialized = true;

		FInt val = 0x4000000;
		yield return null;
		yield break;
	}

	/// <summary>
	/// Casting a negative int sign-extends it, and the mask keeps only the low 32 bits, so -1
	/// becomes 4294967295.
	/// </summary>
	ulong IntToULong(int val){
		ulong uval = (ulong)val;
		return uval & 0xFFFFFFFF;
	}
	string IntToBinaryString(int intVal){
		return Convert.ToString(intVal, 2).PadLeft(32, '0');
	}
	string LongToBinaryString(long longVal){
		return Convert.ToString(longVal, 2).PadLeft(64, '0');
	}
	/// <summary>
	/// Builds the digits by repeated division by 2. Zero yields an empty string, which padding
	/// turns into 64 zeros.
	/// </summary>
	string UlongToBinaryString(System.UInt64 ulongVal){
		string num = string.Empty;
		while (ulongVal > 0){
			System.UInt64 newulongVal = ulongVal % 2;
			ulongVal /= 2;
			num = (newulongVal).ToString() + num;
		}
		return num.PadLeft(64, '0');
	}


	void TestSin(){
		double[] sinValsD = new double[181];
		for(int i = 0; i <= 180; ++i){
			sinValsD[i] = System.Math.Sin((i * 1.0 / 180.0 * 90.0) * Mathf.Deg2Rad);
		}
		FInt[] sinVals = new FInt[181];
		for(int i = 0; i <= 180; ++i){
			FInt angle = (FInt)i / 180 * 360;
			sinVals[i] = MathFInt.Sin(angle);
		}
	}

	void StartRace(){
		autoRace = true;
		simRace.revvingTime = FInt.Create(3.0);
		simRace.StartRace();
	}
	/// <summary>
	/// A rev time of zero and the paused flag leave the race ready to step one frame at a time.
	/// </summary>
	void StartRacePaused(){
		autoRace = true;
		simRace.revvingTime = FInt.ZeroF;
		simRace.StartRace();
		paused = true;
	}
	void Reset(){
		simRace.ResetRace();
		autoRace = false;
		autoRaceTime = FInt.ZeroF;
		paused = false;
	}

	void Update () {
		if(!initialized){ return; }
		if(!simRace.IsTimestepValid()){ return; }

		if(autoRace && !paused){
			autoRaceTime += FInt.Create(Time.deltaTime);
			

			// Consumes whole timesteps and carries the remainder forward. For example, with a
			// timestep of 0.02 and a frame of 0.05, it runs two ticks and keeps 0.01.
			while(autoRaceTime >= simRace.TimeStep){
				autoRaceTime -= simRace.TimeStep;
				simRace.Tick();
			}
		}

		RefreshCars();
	}
	void RefreshCars(){
		// carMocks needs at least as many entries as simRace.cars.
		for(int i = 0; i < simRace.cars.Length; ++i){
			Car car = simRace.cars[i];
			Transform mock = carMocks[i];

			float pos = car.position.ToFloat();
			// Position 0 maps to the start marker and 804.5 to the half marker. Mapping is
			// unclamped, so cars beyond 804.5 are placed past halfObject.
			pos = UnclampedILerp(0, 804.5f,  pos);
			pos = Helper.ULerp(startObject.position.x, halfObject.position.x, pos);
			mock.SetLocalPositionX(pos);
		}
	}

	float UnclampedILerp (float from, float to, float val){
		float diff = val - from;
		return diff / (to - from);
	}

	void OnGUI(){
		if(autoRace){
			if(GUIGrid.Button(0, 0, paused ? "Resume" : "Pause")){
				paused = !paused;
			}
			// Manual stepping clears the accumulator so leftover time does not add extra ticks
			// after resuming.
			if(GUIGrid.Button(1, 0, "Play 1 frame")){
				simRace.Tick();
				autoRaceTime = FInt.ZeroF;
			}
			if(GUIGrid.Button(2, 0, "Play 10 frames")){
				for(int i = 0; i < 10; ++i){
					simRace.Tick();
				}
				autoRaceTime = FInt.ZeroF;
			}
		}else{
			if(GUIGrid.Button(0, 0, "Start")){
				StartRace();
			}
			if(GUIGrid.Button(1, 0, "StartPaused")){
				StartRacePaused();
			}
		}

		if(GUIGrid.Button(5, 0, "Reset")){
			Reset();
		}

		// Negative once the rev time has passed, which is shown as 0.
		FInt stateTime = simRace.revvingTime - simRace.totalTime;
		GUIGrid.Box(0, 1, "Time to rev:\n" + (stateTime < 0 ? "0" : stateTime.ToDouble().ToString("f3")));
		GUIGrid.Box(1, 1, "Race time:\n" + simRace.totalTime.ToDouble().ToString("f3"));
	}

	string GetTag(){
		return "[ProtoRace] ";
	}
}
