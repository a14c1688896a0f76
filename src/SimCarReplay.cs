using System;
using UnityEngine;

// A recorded race of one car: the car, the distance, the result and the input frames that replay it.
[Serializable]
public class SimCarReplay
{
	public int version;
	public CarDescriptor carDescriptor;
	public RaceDistance raceDistance;
	public int time;
	public CarInputFrame[] inputs;
	public string playerName;
	public int rating;

	public string ToJson(bool prettyPrint)
	{
		return JsonUtility.ToJson(this, prettyPrint);
	}

	// null when the text is not a replay
	public static SimCarReplay FromJson(string json)
	{
		SimCarReplay replay;
		try
		{
			replay = JsonUtility.FromJson<SimCarReplay>(json);
		}
		catch (Exception)
		{
			return null;
		}
		return replay != null && replay.version > 0 && replay.carDescriptor != null && replay.carDescriptor.IsValid() ? replay : null;
	}

	public string ToTSV()
	{
		return string.Join("\t", playerName, rating, time, raceDistance, carDescriptor.id, ToJson(false));
	}

	// Frame times follow from the frame numbers at the race's timestep.
	public void RefreshInputTimes(FInt timeStep)
	{
		foreach (CarInputFrame input in inputs)
		{
			input.frameTime = timeStep * input.frame;
		}
	}
}
