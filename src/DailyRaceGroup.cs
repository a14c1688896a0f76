/*
 * Map entry for the daily races that hands everything stateful to the DailyManager singleton: the
 * current race, the step counts, result reporting and the unlock and cooldown check.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class DailyRaceGroup : RaceGroup<DailyRaceData>
{
    public DailyRaceGroup()
    {
        mapPosition = new Vector2(-200f, -50f);
    }

    public override DailyRaceData GetCurrentRace()
    {
        return DailyManager.Instance.GetCurrentRace();
    }

    #region Counting
    /// <summary>
    /// Excluded from XML serialization, since it is read live from DailyManager.
    /// </summary>
    [XmlIgnore]
    public int CurrentStep
    {
        get
        {
            return DailyManager.Instance.CurrentRaceIndex;
        }
    }

    public int MaxStep
    {
        get
        {
            return DailyManager.Instance.GetMaxStep();
        }
    }
    #endregion

    public override bool CanRace()
    {
        // Both the group's base conditions and the manager's unlock and cooldown rules must pass.
        if (!base.CanRace())
            return false;

        return DailyManager.Instance.CanRace();
    }

    public void RaceFinished(bool won)
    {
        DailyManager.Instance.RaceFinished(won);
    }

    public override String DefaultNameId
    {
        get
        {
            return "map_label_daily";
        }
    }

    public override string DefaultDescriptionId
    {
        get
        {
            return "map_desc_daily";
        }
    }
}
