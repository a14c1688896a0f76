/*
 * Bundles what CarEngine.Setup reads: stats, power multiplier, the engine profile that defines the
 * gears, and the rev power used before the start.
 */
using System;
using UnityEngine;

[Serializable]
public class CarEngineParams
{
	public StatGroup stats;
	public FInt powerMultiplier;
	public EngineProfile engineProfile;
	public int revPower;

	public override string ToString ()
	{
		return string.Format ("[CarEngineParams: stats={0}, powerMultiplier={1}, maxOverAccFactor={2}]", stats, powerMultiplier, string.Empty);
	}
}
