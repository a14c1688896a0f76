/*
 * Zone race group with three fixed races, one per rank, plus a current rank that chooses which
 * race GetCurrentRace returns. Rank values double as array indices, so Rookie (also Novice) picks
 * index 0, Amateur picks 1 and Pro picks 2.
 */
using System;
using MIVEFEN.Localization;
using UnityEngine;

[Serializable]
public class ZoneRaceGroup : RaceGroup<ZoneRaceData>
{
    /// <summary>
    /// Defaults to Rookie, the enum's zero value.
    /// </summary>
    private ZoneRaceData.Rank currentRank;

    public ZoneRaceGroup()
    {
        races = new ZoneRaceData[3]
        {
            new ZoneRaceData(ZoneRaceData.Rank.Rookie),
            new ZoneRaceData(ZoneRaceData.Rank.Amateur),
            new ZoneRaceData(ZoneRaceData.Rank.Pro)
        };
        mapPosition = new Vector2(-200f, 200f);
    }

    public ZoneRaceData.Rank Rank
    {
        get { return currentRank; }
    }

    public void SetRank(ZoneRaceData.Rank rank)
    {
        currentRank = rank;
    }

    public override ZoneRaceData GetCurrentRace()
    {
        return GetRaceForRank(currentRank);
    }

    public ZoneRaceData GetRace(ZoneRaceData.Rank rank)
    {
        return GetRaceForRank(rank);
    }

    private ZoneRaceData GetRaceForRank(ZoneRaceData.Rank rank)
    {
        // Clamping lets out-of-range rank values still resolve: with the default three races,
        // (Rank)5 returns the Pro race and (Rank)(-1) returns the Rookie race.
        int index = Mathf.Clamp((int)rank, 0, races.Length - 1);
        return races[index];
    }

    public override string DefaultNameId
    {
        get { return "map_label_zone"; }
    }

    public override string DefaultDescriptionId
    {
        get { return "map_desc_zone"; }
    }
}
