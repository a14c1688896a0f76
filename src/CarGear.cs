/*
 * One gear's rpm thresholds and speed band, filled from profile GearData; CarEngine maps speed to
 * rpm within minSpeed..maxSpeed and grades shifts against these thresholds.
 */
using System;
using UnityEngine;

[Serializable]
public class CarGear
{
	public FInt minRPM;
	public FInt earlyRPM;
	public FInt goodRPM;
	public FInt perfectRPM;
	public FInt perfectMaxRPM;
	public FInt maxRPM;

	public FInt minSpeed;
	public FInt maxSpeed;

	public void SetData(EngineProfile.GearData data){
		minRPM = (FInt)data.minRPM;
		earlyRPM = (FInt)data.EarlyRPM;
		goodRPM = (FInt)data.GoodRPM;
		perfectRPM = (FInt)data.PerfectRPM;
		perfectMaxRPM = (FInt)data.OverRPM;
		maxRPM = (FInt)data.maxRPM;
		// Speeds are stored divided by 100, so 5000 in the data becomes 50.
		minSpeed = ((FInt)data.minSpeed) / 100;
		maxSpeed = ((FInt)data.maxSpeed) / 100;
	}
}
