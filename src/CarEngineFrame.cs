/*
 * Value-type snapshot of one engine tick holding gear, motion, wheelspin, nitro and shift state,
 * so that CarEngine can keep curr and prev as independent copies.
 */
using System;

[Serializable]
public struct CarEngineFrame
{
	public int gearIndex;
	public FInt speed;
	public FInt acceleration;
	public FInt rpm;

	public FInt wheelspinFactor;
	public FInt wheelspinTime;

	public bool nitroOn;
	public FInt nitroRemainingTime;

	public FInt shiftTime;
	public FInt shiftFactor;
	public FInt shiftFactorBase;
	public FInt shiftFactorTime;
	public FInt shiftFactorCurrentTime;

	public FInt totalTime;

	public Car.ShiftType shiftType;

	public CarEngineFrame Clone(){
		return (CarEngineFrame)MemberwiseClone();
	}
}
