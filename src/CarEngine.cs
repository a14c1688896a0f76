/*
 * Deterministic fixed-point engine simulation for one car, advanced by Tick with time supplied by
 * the caller. Setup copies stats, builds the gears from an engine profile and then Resets to a
 * fresh frame. Each tick copies curr into prev. Before the start, throttle only revs the engine;
 * once the car is Started the tick runs nitro, wheelspin, any gear shift, rpm, acceleration and
 * speed in that order. RaceStarted seeds launch wheelspin from the rpm reached while revving. Each
 * tick ends by grading the current rpm as a shift type, and the next upshift uses that grade.
 */
using System;
using UnityEngine;

[Serializable]
public class CarEngine
{
	[NonSerialized]
	public Car car;

	[NonSerialized]
	public CarInputFrame input;

	public CarEngineFrame prev;
	public CarEngineFrame curr;

	public CarGear[] gears;

	#region CarData abstractcon

	private FInt powerMultiplier;
	private int revPower;
	/// <summary>
	/// Per-gear multiplier used in both acceleration and revving; GetGearFactor clamps the index,
	/// so gears past the end reuse the last value.
	/// </summary>
	private readonly FInt[] gearFactors = new FInt[]{
		(FInt)13 / 10,
		(FInt)13 / 10,
		(FInt)11 / 10,
		(FInt)1,
		(FInt)7 / 10,
		(FInt)5 / 10,
		(FInt)3 / 10,
	};

	/// <summary>
	/// Post-shift acceleration multipliers and the seconds each takes to fade back to 1, in the
	/// order VeryEarly, Early, Perfect, Late.
	/// </summary>
	private readonly ShiftFactor[] shiftFactors = new ShiftFactor[]{
		new ShiftFactor(){ value = (FInt)6 / 10, duration = (FInt)3 },
		new ShiftFactor(){ value = (FInt)8 / 10, duration = (FInt)2 },
		new ShiftFactor(){ value = (FInt)12 / 10, duration = (FInt)2 },
		new ShiftFactor(){ value = (FInt)7 / 10, duration = (FInt)25 / 10 }
	};

	private FInt wheelspinBaseFactor = (FInt)8 / 10;
	#endregion

	private readonly FInt BaseRPM = (FInt)1000;
	private readonly FInt MaxRPM = (FInt)8000;
	private FInt initialSpeed = (FInt)2;


	public Car.ShiftType currentPotentialShiftType;
	private int framesPlayed;

	public FInt baseNitroTime = (FInt)1;
	private FInt baseShiftTime;
	private FInt power;
	private FInt weight;
	private FInt grip;
	private FInt nitroPower;

	private FInt startTime;


	private StatGroup stats = new StatGroup(215, 2679, 3174, 510, 3, 100);

	public void Setup(CarEngineParams engineParams){
		stats = engineParams.stats;
		powerMultiplier = engineParams.powerMultiplier;
		revPower = engineParams.revPower;

		baseNitroTime = (FInt)stats.nitroTime;
		// Divided by 1000, so a gearbox stat of 500 gives a 0.5 shift time.
		baseShiftTime = (FInt)stats.gearbox / 1000;
		power = (FInt)stats.power;
		weight = (FInt)stats.weight;
		grip = (FInt)stats.grip;
		nitroPower = (FInt)stats.nitroPower;
		SetupEngine (engineParams.engineProfile);

	    // Reset reads baseNitroTime, so it has to run after the stats are copied.
	    Reset ();
	}

	private void SetupEngine(EngineProfile engineProfile){
		// Resize keeps existing CarGear objects and the loop reuses them, so only newly added
		// slots get new instances.
		Array.Resize (ref gears, engineProfile.GearCount);

		for (int i = 0; i < engineProfile.GearCount; i++) {
			var gearData = engineProfile.gearData [i];
			if (gears [i] == null) {
				gears [i] = new CarGear();
			}
			gears[i].SetData (gearData);
		}
	}

	public void RaceStarted(FInt startTime){
		// Uses the rpm reached while revving before the start and gear 0's thresholds; shift is
		// requested so the first started tick moves from gear 0 into gear 1.
		CalcInitialWheelspinTime ();
		input.shift = true;
		curr.speed = initialSpeed;
		this.startTime = startTime;
	}
		
	public void Tick(FInt deltaTime, FInt totalTime){
		// CarEngineFrame is a struct, so prev becomes an independent copy of last tick's result.
		SetValuesToPrevious ();

		if (car.state == Car.State.Started) {
			CalcNitro (deltaTime);
			CalcWheelspinTime (deltaTime);
			// While a shift is in progress only shiftTime counts down; rpm, acceleration and speed
			// are frozen until it runs out.
			if (curr.shiftTime <= FInt.ZeroF) {
				if (prev.shiftTime > FInt.ZeroF) {
                    // current shift ends in this tick
					curr.shiftTime = FInt.ZeroF;
				}

				// Consumes the shift request; ShiftUp grades it with prev.shiftType, the grade
				// computed at the end of the previous tick.
				if (input.shift) {  // Gear shift
                    input.shift = false;
					ShiftUp ();
				}
				CalcShiftTime (deltaTime);
				CalcRPM (totalTime);
				CalcAcceleration ();
				CalcSpeed (deltaTime);
			} else { // Shifting
				curr.shiftTime -= deltaTime;
			}

			// Runs even during a shift, easing speed down toward the gear's maxSpeed instead of
			// cutting it.
			ClampSpeed (deltaTime);
		} else  {
			// Before the start the car doesn't move; only rpm follows the throttle.
			if (input.throttle) {
				RevUp (deltaTime);
			} else {
				RevDown (deltaTime);
			}
		}

		RefreshPotentialShiftType ();

		curr.totalTime = totalTime;

		framesPlayed++;

	}

	public void SetValuesToPrevious(){
		prev = curr;
	}

	private bool ShiftUp(){
		return ShiftUp (prev.shiftType);
	}

	private bool ShiftUp(Car.ShiftType type){
		// In top gear nothing changes and false is returned.
		if (curr.gearIndex < gears.Length - 1) {
			// Leaving gear 0 applies no shift factor, so the launch gets no bonus or penalty.
			if (curr.gearIndex != 0){
				SetShiftFactor (type);
			}
			curr.gearIndex++;
			// The gear index has already risen, so rpm is recomputed in the new gear's band,
			// floored at BaseRPM 1000.
			CalcRPMOnShift ();
			curr.shiftTime = baseShiftTime;
			return true;
		}
		return false;
	}



	private void CalcNitro(FInt deltaTime){
		if (curr.nitroOn) {
			// Once on, nitro runs until its time is used up; within this class only Reset refills
			// the time, so after it hits zero it can't turn on again.
			curr.nitroRemainingTime -= deltaTime;
			if (curr.nitroRemainingTime <= FInt.ZeroF) {
				curr.nitroOn = false;
			}
		} else {
			if (input.nitro && curr.nitroRemainingTime > FInt.ZeroF) {
				curr.nitroOn = true;
			}
		}
	}

	private void CalcShiftTime(FInt deltaTime){
		// Time after gear shift
		if (curr.shiftFactorCurrentTime > FInt.ZeroF) {
			// Fades from the base factor toward 1 as the remaining time drops: a Perfect shift
			// (1.2 over 2 s) gives 1.1 with 1 s left.
			curr.shiftFactor = MathFInt.Lerp(FInt.OneF, curr.shiftFactorBase, curr.shiftFactorCurrentTime / curr.shiftFactorTime);
			curr.shiftFactorCurrentTime -= deltaTime;
		} else {
			curr.shiftFactor = FInt.OneF;
		}
	}

	private void CalcRPMOnShift(){
		curr.rpm = GetRPMFromSpeed();

		if (curr.rpm < BaseRPM)
			curr.rpm = BaseRPM;
	}

	private void CalcRPM(FInt totalTime){
		curr.rpm = GetCurrentRPM (totalTime);
	}

	public FInt GetCurrentRPM(FInt totalTime, bool forceNoWheelspin = false){
		if( curr.wheelspinTime > FInt.ZeroF && !forceNoWheelspin )
		{
			FInt time = totalTime - startTime;
			// During wheelspin an oscillation of up to 300 rpm either way, timed from race start,
			// is added to the speed-derived rpm; forceNoWheelspin returns the steady value.
			FInt wheelspinRPMAnimation = MathFInt.Sin(time * 20 * MathFInt.Rad2Deg);
			return GetRPMFromSpeed () + (wheelspinRPMAnimation * 300);
		}
		return GetRPMFromSpeed();
	}

	private FInt GetRPMFromSpeed(){
		CarGear gear = CurrentGear;
		// Rpm rises linearly through the gear's speed band: minSpeed 0, maxSpeed 50, minRPM 1000,
		// maxRPM 7000 give 4000 at speed 25, clamped at the band ends.
		return MathFInt.ClampedILerp (curr.speed, gear.minSpeed, gear.maxSpeed) * (gear.maxRPM - gear.minRPM) + gear.minRPM;
	}

	private void CalcSpeed(FInt deltaTime){
		curr.speed += curr.acceleration * deltaTime;
	}

	private void ClampSpeed(FInt deltaTime){
		CarGear gear = CurrentGear;
		if (curr.speed > gear.maxSpeed) {
			// With deltaTime 1/60 this removes about 8% of the excess speed per tick.
			curr.speed = MathFInt.Lerp (curr.speed, gear.maxSpeed, deltaTime * 5);
		}
	}

	private void RevUp(FInt deltaTime){
		FInt gearFactor = GetGearFactor (curr.gearIndex);
		// Shrinks toward 0 as rpm nears MaxRPM 8000, so revving slows near the top; at 4000 it is
		// 0.5.
		FInt testRPM = (MaxRPM - curr.rpm) / MaxRPM;

		// Example: revPower 600 in gear 0 (factor 1.3) at 4000 rpm with deltaTime 1/60 adds
		// 600/1.3*0.5*1.3*1 = 300 rpm, then clamps to the gear's maxRPM.
		curr.rpm += (revPower / gearFactor) * testRPM * revMagicFactor * (deltaTime * secondsInMinute);
		curr.rpm = MathFInt.Clamp (curr.rpm, FInt.ZeroF, CurrentGear.maxRPM);
	}

	private void RevDown(FInt deltaTime){
		// Falls by revPower/5+50 per deltaTime*60: revPower 600 over 1/60 s drops 170 rpm, floored
		// at 0.
		curr.rpm = curr.rpm - ((revPower / (FInt)5 + 50) * (deltaTime * secondsInMinute));
		if (curr.rpm < FInt.ZeroF) {
			curr.rpm = FInt.ZeroF;
		}
	}

	private void CalcInitialWheelspinTime(){
		// More power, less grip or less weight lengthens wheelspin: power 300, grip 200, weight
		// 1500 give 300000/2/1500 = 100 before the rpm multiplier.
		curr.wheelspinTime = power * 1000 / (grip / 100) / weight;
		CarGear gear = CurrentGear;
		curr.wheelspinTime *= GetInitialWheelspinTimeMultiplier (curr.rpm, gear.minRPM, gear.perfectRPM, gear.perfectMaxRPM, gear.maxRPM, perfectWheelspinMult);
	}

	/// <summary>
	/// With the 0.5 default the result is 2 at minRPM, falls linearly to 1 across the perfect
	/// window and climbs back to 2 at maxRPM, so a launch in the window halves wheelspin.
	/// </summary>
	private FInt GetInitialWheelspinTimeMultiplier(FInt rpm, FInt minRPM, FInt minPefectRPM, FInt maxPerfectRPM, FInt maxRPM, FInt perfectMultiplier){
		FInt mult = FInt.ZeroF;

		if (rpm < minPefectRPM) {
			mult = (FInt.OneF - MathFInt.ClampedILerp (rpm, minRPM, minPefectRPM) * (FInt.OneF - perfectMultiplier));
		} else if (rpm < maxPerfectRPM) {
			mult = perfectMultiplier;
		} else {
			mult = (MathFInt.ClampedILerp (rpm, maxPerfectRPM, maxRPM) * (FInt.OneF - perfectMultiplier) + perfectMultiplier);
		}

		return mult * 2;
	}

	private void CalcWheelspinTime(FInt deltaTime){
		if (curr.wheelspinTime > FInt.ZeroF) {
			// While wheelspin lasts, acceleration is scaled by 0.8.
			curr.wheelspinFactor = wheelspinBaseFactor;
			curr.wheelspinTime -= deltaTime;
		} else {
			curr.wheelspinFactor = FInt.OneF;
		}
	}

	public bool WillWheelspinEndThisTick(FInt deltaTime){
		// Also true when no wheelspin is left.
		return curr.wheelspinTime <= deltaTime;
	}

	private FInt GetGearFactor(int gearNum){
		return gearFactors[UnityEngine.Mathf.Clamp(gearNum, 0, gearFactors.Length-1)];
	}

	private FInt GetAccelerationFactor(int gearNum){
		CarGear gear = CurrentGear;

		if (curr.rpm < gear.goodRPM) {
			// Below goodRPM the factor ramps from a floor at minRPM to 1 at goodRPM; the floor is
			// 0.7 at or above the gear's minSpeed and 0.5 below it, so halfway with floor 0.7
			// gives 0.85.
			FInt minFactor = (curr.speed >= gear.minSpeed) ? earlyGearAccbonus : belowGearMinSpeedAccbonus;
			return MathFInt.ClampedILerp (curr.rpm, gear.minRPM, gear.goodRPM) * (FInt.OneF - minFactor) + minFactor;
		}
		if (curr.rpm < gear.perfectMaxRPM) {
			return FInt.OneF;
		}

		FInt factor = MathFInt.ClampedILerp (curr.rpm, gear.perfectMaxRPM, gear.maxRPM);
		// MaxGearIndex-1 is the top gear, where over-revving falls from 0.61 instead of 1;
		// elsewhere, halfway from perfectMaxRPM to maxRPM gives 0.5*0.9+0.1 = 0.55.
		FInt maxBonus = (gearNum == MaxGearIndex - 1) ? maxOverAccFactor : FInt.OneF;
		return (FInt.OneF - factor) * (maxBonus - overGearMinAccbonus) + overGearMinAccbonus;
	}

	private FInt earlyGearAccbonus = (FInt)7/10; // early gear minimum acceleration bonus
	private FInt belowGearMinSpeedAccbonus = (FInt)5/10; // early gear below minimum speed acceleration bonus
	private FInt maxOverAccFactor = (FInt)61/100; // over gear maximum acceleration bonus
	private FInt overGearMinAccbonus = (FInt)1/10; // over gear minimum acceleration bonus
	private FInt accelerationMagicFactor = (FInt)130;
	private FInt revMagicFactor = (FInt)13/10;
	private FInt perfectWheelspinMult = (FInt)5/10;
	private FInt secondsInMinute = (FInt)60;

	private void CalcAcceleration(){

		FInt usedPower = power;
		if (curr.nitroOn) {
			usedPower += nitroPower;
		}

		// The factors multiply, so wheelspin 0.8 with a Perfect shift's 1.2 gives 0.96 of the
		// plain acceleration.
		curr.acceleration = usedPower
			* GetAccelerationFactor (curr.gearIndex)
			* curr.shiftFactor
			* curr.wheelspinFactor
			* GetGearFactor (curr.gearIndex)
			* powerMultiplier
			* accelerationMagicFactor / weight;
	}

	private void SetShiftFactor(Car.ShiftType shiftType){
		// Good has no case, so a Good shift leaves any factor still fading from an earlier shift
		// in place.
		switch (shiftType) {
		case Car.ShiftType.VeryEarly:
			SetShiftFactor (shiftFactors [0]);
			break;

		case Car.ShiftType.Early:
			SetShiftFactor (shiftFactors [1]);
			break;

		case Car.ShiftType.Perfect:
			SetShiftFactor (shiftFactors [2]);
			break;

		case Car.ShiftType.Late:
			SetShiftFactor (shiftFactors [3]);
			break;

		}
	}

	private void SetShiftFactor(ShiftFactor factor){
		curr.shiftFactor = factor.value;
		curr.shiftFactorBase = factor.value;
		curr.shiftFactorCurrentTime = factor.duration;
		curr.shiftFactorTime = factor.duration;
	}

	private void RefreshPotentialShiftType(){
		// Checked against ascending thresholds: below earlyRPM is VeryEarly, then Early, Good and
		// Perfect, and anything from perfectMaxRPM up is Late.
		CarGear gear = gears [curr.gearIndex];
		if (curr.rpm < gear.earlyRPM) {
			currentPotentialShiftType = Car.ShiftType.VeryEarly;
		} else if (curr.rpm < gear.goodRPM) {
			currentPotentialShiftType = Car.ShiftType.Early;
		} else if (curr.rpm < gear.perfectRPM) {
			currentPotentialShiftType = Car.ShiftType.Good;
		} else if (curr.rpm < gear.perfectMaxRPM) {
			currentPotentialShiftType = Car.ShiftType.Perfect;
		} else {
			currentPotentialShiftType = Car.ShiftType.Late;
		}
		// Stored in curr so it becomes prev.shiftType for the next tick's ShiftUp.
		curr.shiftType = currentPotentialShiftType;
	}

	public class ShiftFactor
	{
		public FInt value;
		public FInt duration;
	}

	public void Reset(){
		// Fresh frame in gear 0 at speed 0 with full nitro, rpm 1000 and no shift penalty; prev is
		// set to match it.
		curr = new CarEngineFrame (){ nitroRemainingTime = baseNitroTime, rpm = BaseRPM, shiftFactor = FInt.OneF };
		SetValuesToPrevious ();
	}

	public void ForceRPM(int rpm){
		curr.rpm = (FInt)rpm;
		// Regrades the shift type at once so it matches the forced rpm.
		RefreshPotentialShiftType ();
	}

	public void ForceMaxGear()
	{
		// MaxGearIndex is gears.Length, so this selects the top gear; rpm is not recomputed.
		curr.gearIndex = MaxGearIndex - 1;
	}

	public void DebugSetSpeed(FInt speed)
	{
		curr.speed = speed;
	}

	private int MaxGearIndex{
		get{
			return gears.Length;
		}
	}

	public CarGear CurrentGear{
		get{ 
			return gears[curr.gearIndex];
		}
	}

	public bool CanShiftUp{
		get{
			return curr.gearIndex < gears.Length - 1;
		}
	}


	public CarEngine Clone(){
		// Shallow copy: the frame structs are copied, but the gears array and its CarGear objects
		// stay shared with the original.
		return (CarEngine)this.MemberwiseClone ();
	}
}
