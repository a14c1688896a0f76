/*
 * Shared race constants (fixed-point sim timestep and mile distances in metres and centimetres)
 * plus helpers that map rating or time gaps to RaceDifficulty bands and power multipliers.
 */
using UnityEngine;

public class GameUtils
{
    public static readonly FInt SimRaceTimestep = (FInt) 1 / 64;
    
    public const float Miles2Meters = 1609f;
    public const float QuarterMileInMeters = 0.25f * Miles2Meters;
    public const float HalfMileInMeters = 0.5f * Miles2Meters;
    
    public const int Miles2Centimeters = 160934;
    public const int QuarterMileInCentimeters = 40234;
    public const int HalfMileInCentimeters = 80468;
    
    /// <summary>
    /// With raceDifficulty 100: rating 150 gives Easy (above 145), 120 Challenging (above 115), 60
    /// Difficult (above 55), 50 Impossible.
    /// </summary>
    public static RaceDifficulty CalcRelativeDifficulty(int raceDifficulty, int carRating)
    {
        if (carRating > raceDifficulty + 45) return RaceDifficulty.Easy;
        if (carRating > raceDifficulty + 15) return RaceDifficulty.Challenging;
        if (carRating > raceDifficulty - 45) return RaceDifficulty.Difficult;
        return RaceDifficulty.Impossible;
    }
    
    /// <summary>
    /// A positive diff means playerTime is below raceTime; for example 10000 minus 9400 is 600,
    /// which gives Easy.
    /// </summary>
    public static RaceDifficulty CalcRelativeDifficultyByTime(int raceTime, int playerTime)
    {
        int diff = raceTime - playerTime;
        if (diff > 500) return RaceDifficulty.Easy;
        if (diff > 250) return RaceDifficulty.Challenging;
        if (diff > 0) return RaceDifficulty.Difficult;
        return RaceDifficulty.Impossible;
    }

    /// <summary>
    /// Shrinks the rating ratio's gap from 1 by a factor of five: current 100 and target 80 give 1
    /// - 0.2/5 = 0.96.
    /// </summary>
    public static float GetPowerMultiplier(int currentRating, int targetRating)
    {
        return 1f - ((1f - ((float)targetRating / currentRating)) / 5f);
    }

    /// <summary>
    /// GetPowerMultiplier in percent: current 100 and target 120 give i = 1.2, then 1 - (-0.2/5) =
    /// 1.04, about 104 after ToInt.
    /// </summary>
    public static int GetPowerMultiplierPercent(int currentRating, int targetRating)
    {
        FInt i = (FInt) targetRating / currentRating;
        return ((1 - ((1 - i)/5))*100).ToInt();
    }
}
