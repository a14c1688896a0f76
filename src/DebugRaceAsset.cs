using UnityEngine;

// A race set up by hand for starting a race scene without the menu (and for ProtoRace).
[CreateAssetMenu]
public class DebugRaceAsset : ScriptableObject
{
	public RaceDistance distance;
	public CarParams playerCarParams;
	public Opponent opponent;

	public bool useOpponentReplay;
	public SimCarReplay opponentReplay;

	public bool usePlayerColorOverride;
	public CarColorPreset playerColorOverride;
	public bool useOpponentColorOverride;
	public CarColorPreset opponentColorOverride;

	// The opponent's replay inputs get their times for the race's timestep.
	public void RefreshForRaceTimestep(FInt timeStep)
	{
		opponent.useReplay = useOpponentReplay;
		if (useOpponentReplay)
		{
			opponentReplay.RefreshInputTimes(timeStep);
			opponent.replayInputFrames = opponentReplay.inputs;
		}
	}

	public RaceData CreateRaceData(int tier)
	{
		RaceData raceData = new RaceData();
		raceData.distance = distance;
		raceData.opponent = opponent.Clone();
		raceData.Tier = tier;
		raceData.SetDefaultStrings("debug_race", string.Empty);
		return raceData;
	}
}
