/*
 * Settings for one entry of the daily chain: its day number, the cooldown applied after a lost
 * try, and car model and name overrides. It always reports the Daily variant and accepts any car.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyRaceData : RaceData
{
    public int day;
    public int cooldownSeconds;
    public int criminalPicIndex;
    public string carModelOverride = "Police_1";
    public string carNameOverride = string.Empty;

    public override RaceVariant Variant
    {
        get
        {
            return RaceVariant.Daily;
        }
    }

    public override bool IsCarValid(CarParams carParams)
    {
        return true;
    }
}
