/*
 * Shows one to three stars on a street-race map item to rate how reachable its race group is for
 * the player's current car. Refresh compares the car's tier and its GetSimdQuarterTime result
 * against the group's Pro race and then its Amateur race. SetStars then shows that many star
 * objects in a row centered on the item.
 */
using System.Linq;
using UnityEngine;

public class StreetRaceMapItem : RaceMapItem
{
    private const string PrefabPath = "Prefabs/MapItems/StreetRaceMapItem";

    public GameObject[] stars;

    private ZoneRaceGroup raceGroup;
    /// <summary>
    /// Horizontal spacing between star centers, in local units.
    /// </summary>
    private float elemWidth = 20f;
    
    public static StreetRaceMapItem Create()
    {
        return CreationHelper.Spawn<StreetRaceMapItem>(PrefabPath, Vector3.zero);
    }

    public override void Setup<ZoneRaceData>(RaceGroup<ZoneRaceData> raceGroup)
    {
        base.Setup(raceGroup);

        // This is null when the group is not a ZoneRaceGroup; Refresh reads it, so Setup must
        // receive one first.
        this.raceGroup = raceGroup as ZoneRaceGroup;
    }

    public override void Refresh()
    {
        base.Refresh();

        PlayerCar car = CarManager.Instance.CurrentPlayerCar;
        // A car below the group's tier gets one star without any time check.
        if (car.Data.tier < raceGroup.Tier)
        {
            SetStars(1);
        }
        else
        {
            // 3 stars if the Pro race is not Impossible, 2 if only the Amateur race is not, and 1
            // if neither is possible.
            int playerTime = car.GetSimdQuarterTime();
            RaceData race = raceGroup.GetRace(ZoneRaceData.Rank.Pro);
            RaceDifficulty diff = RaceManager.Instance.CalcRelativeDifficultyByTime(race.Tier, race.targetTime, playerTime);
            if (diff == RaceDifficulty.Impossible)
            {
                race = raceGroup.GetRace(ZoneRaceData.Rank.Amateur);
                diff = RaceManager.Instance.CalcRelativeDifficultyByTime(race.Tier, race.targetTime, playerTime);
                if (diff == RaceDifficulty.Impossible)
                {
                    SetStars(1);
                }
                else
                {
                    SetStars(2);
                }
            }
            else
            {
                SetStars(3);
            }
        }
    }

    private void SetStars(int count)
    {
        // Centers the row. For count 3 and width 20 the offset is -20, giving x = -20, 0 and 20;
        // for count 1 the star sits at 0. count must not exceed stars.Length.
        float leftOffset = -elemWidth * Mathf.Max(count - 1, 0) / 2f;
        for (int i = 0; i < count; i++)
        {
            stars[i].SetActive(true);
            stars[i].transform.SetLocalPositionX(leftOffset + i * elemWidth);
        }

        for (int j = count; j < stars.Length; j++)
        {
            stars[j].SetActive(false);
        }
    }
}
