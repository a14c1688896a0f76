/*
 * Describes an opponent: its car parameters, rating and engine scaling, plus XmlIgnore runtime
 * state such as the random name, colour, decal, multiplayer id and replay inputs. Stats and engine
 * parameters combine the car's data from CarManager with baseEngineMultPercent and a power
 * multiplier derived from the rating. OpponentNames picks names by the current language.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[System.Serializable]
public class Opponent
{
	public int rating;

	public CarParams carParams;

	/// <summary>
	/// XmlSerializer omits name when it equals this default, and Name then falls back to the random
	/// currentName set by RefreshName.
	/// </summary>
	[DefaultValue("")]
	public string name = string.Empty;
	public string Name
	{
		get
		{
			return !string.IsNullOrEmpty(name)
				? name
				: currentName;
		}
	}

	[XmlIgnore] public CarColorPreset currentColor;
	public void RefreshColor() => currentColor = carParams.GetColor();

	[XmlIgnore] public string currentDecal;
	public void RefreshDecal() => currentDecal = carParams.GetDecalId();

	[XmlIgnore] public string currentName;
	public void RefreshName() => currentName = GameData.instance.opponentNames.GetRandom();
	
	[XmlIgnore] public string multiPlayerId;
	[XmlIgnore] public string multiplayerAvatarUrl;

	[XmlIgnore] public bool useReplay;
	[XmlIgnore] public CarInputFrame[] replayInputFrames;

	public int baseEngineMultPercent = 100;

    public StatGroup GetStats()
    {
        CarData carData = CarManager.Instance.GetCar(carParams.id);
        StatGroup stats = carParams.Stats;

        // Removes the share of the car's base power that isn't kept: power 200 at 80 percent
        // subtracts 200*20/100 = 40. Above 100 percent the term turns negative and adds power.
        int baseEnginePower = carData.stats.power * (100 - baseEngineMultPercent) / 100;

        stats.power -= baseEnginePower;

        return stats;
    }

	public StatGroup GetStats(UpgradeVals upgradeLevelsOverride)
	{
		CarData carData = CarManager.Instance.GetCar(carParams.id);
		StatGroup stats = carData.GetUpgradedStats(upgradeLevelsOverride);
		
		int baseEnginePower = carData.stats.power * (100 - baseEngineMultPercent) / 100;

        stats.power -= baseEnginePower;

        return stats;
	}

    public CarParams GetCarParams()
    {
		CarParams retVal = carParams.Clone();
        retVal.baseEngineMultPercent = baseEngineMultPercent;
		retVal.powerMultPercent = GetPowerMultiplierPercent();

        return retVal;
	}

    public CarEngineParams GetEngineParams()
    {
        return carParams.GetEngineParams(GetPowerMultiplierPercent(), baseEngineMultPercent);
    }

	public int GetPowerMultiplierPercent()
	{
        // Unrated opponents and replays run at 100 percent; otherwise the percent comes from the
        // car's rating against the opponent's rating.
        return rating > 0 && !useReplay
			? GameUtils.GetPowerMultiplierPercent(carParams.Rating, rating)
			: 100;
	}

	public int GetCarTier()
	{
		return CarManager.Instance.GetCar(carParams.id).tier;
	}

	public Opponent Clone()
	{
		// MemberwiseClone copies references, so arrays such as replayInputFrames stay shared; only
		// carParams gets its own copy.
		Opponent retVal = this.MemberwiseClone() as Opponent;

		// deep clone internal objects
		if (retVal.carParams != null)
		{
			retVal.carParams = retVal.carParams.Clone();
		}

		return retVal;
	}

	public override string ToString()
	{
		return string.Format("[Opponent: rating={0}, carParams={1}, baseEngineMultiplier={2}, currentColor={3}, currentDecal={4}, currentName={5}]", rating, carParams, baseEngineMultPercent, currentColor, currentDecal, currentName);
	}
}

[System.Serializable]
public class OpponentNames
{
	public string[] names;
	public string[] koNames;
	public string[] jpNames;//for japanese

	public string GetRandom()
	{
        // Language id "ko" uses koNames, "jp" uses jpNames, and any other id uses names.
        if (MIVEFEN.Localization.LocalizationManager.CurrentLangId == "ko")
        {
            return koNames.GetRandom();
        }
        else if (MIVEFEN.Localization.LocalizationManager.CurrentLangId == "jp")//for japanese
        {
            return jpNames.GetRandom();
        }
        else
        {
            return names.GetRandom();
        }
   
	}
}
