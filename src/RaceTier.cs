/*
 * Holds the progress of one tier's race groups and updates it as races finish. Setup gives every
 * group its tier number. RaceFinished advances the finished variant's group and reports
 * achievements, and completing the boss group unlocks the next tier. GetSaveString and Load turn
 * six of the groups into one colon-separated string and back, and the order of groups must match
 * in both.
 */
using System;
using Menu.PlayerCar;
using MIVEFEN;
using UnityEngine;
using System.Xml.Serialization;

[ System.Serializable ]
public class RaceTier
{
    /// <summary>
    /// A group save string that contains this character would shift every later field when Load
    /// splits it.
    /// </summary>
    private const char SaveSeparator = ':';

    public InfluenceRaceGroup influenceRaceGroup = new InfluenceRaceGroup();
    public ZoneRaceGroup zoneRaceGroup = new ZoneRaceGroup();
    public BossRaceGroup bossRaceGroup = new BossRaceGroup();
    public DailyRaceGroup dailyRaceGroup = new DailyRaceGroup();
    public ModifiedRaceGroup modifiedGroup = new ModifiedRaceGroup();
    public LimitedRaceGroup limitedRaceGroup = new LimitedRaceGroup();
    public MasterRaceGroup masterRaceGroup = new MasterRaceGroup();

    public Vector2 mechanicPosition;
    /// <summary>
    /// XmlSerializer skips this field, so a deserialized tier keeps the initializer value true.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public bool mechanicUnlocked = true;
    public float mechanicScale = 1.0f;
    
    public Vector2 versusPosition;
    public float versusScale;
    
    /// <summary>
    /// Serialized as the XML attribute "tier" rather than an element.
    /// </summary>
    [XmlAttribute("tier")]
    public int Tier { get; set; }

    public RaceTier()
    {
        mechanicPosition = new Vector2(-200, 100);
        Tier = 1;
    }
    
    /// <summary>
    /// Passes the tier to each group but leaves the Tier property unchanged.
    /// </summary>
    public void Setup(int tier)
    {
        influenceRaceGroup.Setup(tier);
        zoneRaceGroup.Setup(tier);
        bossRaceGroup.Setup(tier);
        dailyRaceGroup.Setup(tier);
        modifiedGroup.Setup(tier);
        limitedRaceGroup.Setup(tier);
        masterRaceGroup.Setup(tier);
    }

    /// <summary>
    /// Zone and Debug races change nothing. Variants with no case here, such as Brand or Tutorial,
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    public void RaceFinished(RaceVariant variant, bool hasWon)
    {
        switch (variant)
        {
            case RaceVariant.Influence:
                if (hasWon)
                {
                    influenceRaceGroup.Advance();
                    if (influenceRaceGroup.IsCompleted())
                    {
                        AchievementManager.Instance.InfluenceRaceCompleted(Tier);
                    }
                }

                break;
            case RaceVariant.Zone:
                break;
            case RaceVariant.Boss:
                if (hasWon)
                {
                    var completion = bossRaceGroup.GetCurrentBossCompletion();
                    bossRaceGroup.Advance();
                    if (bossRaceGroup.IsCompleted())
                    {
                        // Finishing the last boss race unlocks the next tier number via
                        // RaceManager.
                        RaceManager.Instance.UnlockTier(Tier+1);
                        AchievementManager.Instance.BossBattleCompleted(Tier);
                    }
                }

                break;
            case RaceVariant.Daily:
                // The daily group receives both wins and losses, unlike the other groups.
                dailyRaceGroup.RaceFinished(hasWon);
                break;
            case RaceVariant.Modified:
                if (hasWon)
                {
                    modifiedGroup.Advance();
                    if (modifiedGroup.IsCompleted())
                    {
                        AchievementManager.Instance.AllModifiedRacesWon();
                    }
                }

                break;
            case RaceVariant.Limited:
                if (hasWon)
                {
                    limitedRaceGroup.Advance();
                }

                break;
            case RaceVariant.Debug:
                break;
            case RaceVariant.Master:
                if (hasWon)
                {
                    masterRaceGroup.Advance();
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }


        if (hasWon)
        {
            // Full completion counts only the influence, modified, limited and boss groups; zone,
            // daily and master are left out.
            var isTierFullyCompleted = influenceRaceGroup.IsCompleted() && modifiedGroup.IsCompleted() &&
                                       limitedRaceGroup.IsCompleted() && bossRaceGroup.IsCompleted();
            if (isTierFullyCompleted)
            {
                AchievementManager.Instance.AllRacesCompleted(Tier);
            }
        }
    }

    /// <summary>
    /// Counts down from MaxStep+1. For example, MaxStep 10 and CurrentStep 3 give position 8. Boss
    /// uses its total step, and variants without a group return 1.
    /// </summary>
    public int GetPositionInRace(RaceVariant variant)
    {
        switch (variant)
        {
            case RaceVariant.Influence:
                return influenceRaceGroup.MaxStep + 1 - influenceRaceGroup.CurrentStep;
            case RaceVariant.Zone:
                return 1;
            case RaceVariant.Boss:
                return bossRaceGroup.MaxStep + 1 - bossRaceGroup.CurrentTotalStep;
            case RaceVariant.Daily:
                return dailyRaceGroup.MaxStep + 1 - dailyRaceGroup.CurrentStep;
            case RaceVariant.Modified:
                return modifiedGroup.MaxStep + 1 - modifiedGroup.CurrentStep;
            case RaceVariant.Limited:
                return limitedRaceGroup.MaxStep + 1 - limitedRaceGroup.CurrentStep;
            case RaceVariant.Brand:
                return 1;
            case RaceVariant.Master:
                return masterRaceGroup.MaxStep + 1 - masterRaceGroup.CurrentStep;
            case RaceVariant.Tutorial:
                return 1;
            default:
                return 1;
        }
    }

    /// <summary>
    /// The master group is not locked here.
    /// </summary>
    public void LockAllRaces()
    {
        influenceRaceGroup.isUnlocked = false;
        zoneRaceGroup.isUnlocked = false;
        bossRaceGroup.isUnlocked = false;
        dailyRaceGroup.isUnlocked = false;
        modifiedGroup.isUnlocked = false;
        limitedRaceGroup.isUnlocked = false;
        mechanicUnlocked = false;
    }

    /// <summary>
    /// Only the six listed variants unlock a group; Master and others are ignored, and the mechanic
    /// flag is untouched.
    /// </summary>
    public void UnlockRace(RaceVariant variant)
    {
        switch (variant)
        {
            case RaceVariant.Influence:
                influenceRaceGroup.isUnlocked = true;
                break;
            case RaceVariant.Zone:
                zoneRaceGroup.isUnlocked = true;
                break;
            case RaceVariant.Boss:
                bossRaceGroup.isUnlocked = true;
                break;
            case RaceVariant.Daily:
                dailyRaceGroup.isUnlocked = true;
                break;
            case RaceVariant.Modified:
                modifiedGroup.isUnlocked = true;
                break;
            case RaceVariant.Limited:
                limitedRaceGroup.isUnlocked = true;
                break;
        }
    }

    public void UnlockAllRaces()
    {
        influenceRaceGroup.isUnlocked = true;
        zoneRaceGroup.isUnlocked = true;
        bossRaceGroup.isUnlocked = true;
        dailyRaceGroup.isUnlocked = true;
        modifiedGroup.isUnlocked = true;
        limitedRaceGroup.isUnlocked = true;
        mechanicUnlocked = true;
    }

    /// <summary>
    /// Field order is influence, zone, boss, modified, limited, master, matching Load's indices 0
    /// to 5. The daily group is not saved.
    /// </summary>
    public string GetSaveString()
    {
        return
            influenceRaceGroup.GetSaveString()
            + SaveSeparator +
            zoneRaceGroup.GetSaveString()
            + SaveSeparator +
            bossRaceGroup.GetSaveString()
            + SaveSeparator +
            modifiedGroup.GetSaveString()
            + SaveSeparator +
            limitedRaceGroup.GetSaveString()
            + SaveSeparator +
            masterRaceGroup.GetSaveString();
    }

    public void Load(string saveString)
    {
        // Fewer than three parts makes the indexing below throw. Shorter strings with three to
        // five parts leave the later groups in their current state.
        var saveSplit = saveString.Split(SaveSeparator);
        influenceRaceGroup.LoadFromString(saveSplit[0]);
        zoneRaceGroup.LoadFromString(saveSplit[1]);
        bossRaceGroup.LoadFromString(saveSplit[2]);
        //have to do this for backwards compatibility
        if (saveSplit.Length > 3)
        {
            modifiedGroup.LoadFromString(saveSplit[3]);
        }
        //have to do this for backwards compatibility
        if (saveSplit.Length > 4)
        {
            limitedRaceGroup.LoadFromString(saveSplit[4]);
        }
        //have to do this for backwards compatibility
        if (saveSplit.Length > 5)
        {
            masterRaceGroup.LoadFromString(saveSplit[5]);
        }
    }
}
