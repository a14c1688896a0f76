/*
 * Tracks campaign progress: the unlocked tier, per-tier race state, pending tier demo flags and
 * lifetime race counters, stored through SaveManager. A singleton is built the first time Instance
 * is read; it takes tier and difficulty data from GameData and then loads saved state.
 * RaceFinished is the entry point after a race: it advances tutorial steps, counts the race,
 * routes the result to VersusManager or the race's tier, checks achievements, saves and raises
 * RaceCompletedEvent. RaceRequirementGroup gathers the entry rules a race sets: allowed tiers, a
 * required car and a maximum rating.
 */
using System.Text;
using UnityEngine;
using TapjoyUnity;
using System;
using System.Xml.Serialization;

[Serializable]
public class RaceRequirementGroup
{
    public RaceData raceData;
    public bool tierRequired;
    /// <summary>
    /// Stays null unless tierRequired is true, so both methods below check tierRequired before
    /// touching it.
    /// </summary>
    public int[] allowedTiers;
    public string carRequired;
    /// <summary>
    /// Stays null unless the race is ModifiedRaceData.
    /// </summary>
    public int? ratingRequired;

    /// <summary>
    /// The allowed tiers come from a ';' separated string; for example "2;3;4" becomes [2,3,4] and
    /// turns on tierRequired. A race can match both type checks, so it may end up with both a car
    /// rule and a rating rule.
    /// </summary>
    public RaceRequirementGroup(RaceData raceData, CarParams carParams, CarData carData)
    {
        this.raceData = raceData;

        if (!string.IsNullOrEmpty(raceData.allowedTiers))
        {
            allowedTiers = Helper.ParseStringToIntArray(raceData.allowedTiers, ';');
            tierRequired = true;
        }

        if (raceData is LimitedRaceData)
        {
            var limited = raceData as LimitedRaceData;
            carRequired = limited.requiredCarId;
        }

        if (raceData is ModifiedRaceData)
        {
            var modified = raceData as ModifiedRaceData;
            ratingRequired = modified.maxRating;
        }
    }

    /// <summary>
    /// Returns the last listed entry, so it assumes the string lists tiers in ascending order;
    /// "2;4;3" gives 3. Without a tier rule the result is NUM_OF_TIERS, which is 5.
    /// </summary>
    public int GetHighestAllowedTier()
    {
        if (!tierRequired)
        {
            return RaceManager.NUM_OF_TIERS;
        }

        return allowedTiers[allowedTiers.Length - 1];
    }

    /// <summary>
    /// Linear search; with allowedTiers [2,3], tier 4 returns false and tier 3 returns true.
    /// </summary>
    public bool IsTierAllowed(int tier)
    {
        if (!tierRequired)
            return true;

        bool foundTer = false;
        for (int i = 0; i < allowedTiers.Length; i++)
        {
            if (allowedTiers[i] == tier)
            {
                foundTer = true;
                break;
            }
        }

        return foundTer;
    }
}

public class RaceManager : MonoBehaviour
{
    private const string PrefsKey = "RM";
    private const string TotalRacesPrefsKey = "totalraces";
    private const string TotalStreetRacesPrefsKey = "totalstreetraces";
    private const string TotalModifiedRacesPrefsKey = "totalmodifiedraces";
    /// <summary>
    /// The saved string is "version;unlockedTier;tier1;tier2;...", so no tier's own save string may
    /// contain ';', or LoadFromString would hand the wrong parts to the wrong tiers.
    /// </summary>
    private const char SaveSeparator = ';';
    private const int SaveVersion = 1;
    public const int NUM_OF_TIERS = 5;
    private static RaceManager instance;
    /// <summary>
    /// Creates the manager on first access; Create can also be called directly, and it replaces any
    /// existing instance.
    /// </summary>
    public static RaceManager Instance
    {
        get
        {
            if (instance == null)
                Create();
            return instance;
        }
    }

    public RaceTier[] tiers;
    public int UnlockedTier { get; set; }

    /// <summary>
    /// Example: UnlockedTier 6 gives 5 and 0 gives 1, so it can be used as a 1-based tier index.
    /// </summary>
    public int ClampedUnlockedTier
    {
        get { return Mathf.Clamp(UnlockedTier, 1, NUM_OF_TIERS); }
    }
    /// <summary>
    /// Starts with a no-op handler, so RaceFinished can invoke it without a null check even when
    /// nobody else has subscribed.
    /// </summary>
    public static event System.Action<RaceVariant, bool> RaceCompletedEvent = new System.Action<RaceVariant, bool>((RaceVariant variant, bool won) => { });

    public int TotalRacesCompleted { get; private set; }
    public int TotalStreetRacesCompleted { get; private set; }

    public int TotalModifiedRacesCompleted { get; private set; }

    public bool debugUnlockRaces = false;

    public static void Create()
    {
        if (instance != null)
        {
        }
        instance = CreationHelper.SpawnScriptInstance<RaceManager>(PersistentAnchor.Get());
        instance.Init();
    }

    public string[] opponentNames = new string[] { "Nameless" };
    /// <summary>
    /// Slot i stands for tier i + 2, so the four slots cover tiers 2 to 5; tier 1 has no demo.
    /// </summary>
    public bool[] pendingTierDemos = new bool[4];
    /// <summary>
    /// Only a default; Setup replaces it with the thresholds from GameData.
    /// </summary>
    public DifficultyThresholdGroup[] difficultyThresholds = new DifficultyThresholdGroup[] { new DifficultyThresholdGroup(1, 500f, 250f, 0f) };

    /// <summary>
    /// Setup must run before Load, because Load passes saved parts to the tier objects that Setup
    /// provides.
    /// </summary>
    public void Init()
    {
        Setup();
        Load();
    }

    /// <summary>
    /// tiers takes GameData's array itself, not a copy. Each tier gets its 1-based number, and the
    /// daily races always come from the first tier.
    /// </summary>
    private void Setup()
    {
        GameData data = GameData.instance;
        tiers = data.raceTiers;
        for (int i = 0; i < tiers.Length; i++)
        {
            tiers[i].Setup(i + 1);
        }
        DailyManager.Instance.Setup(tiers[0].dailyRaceGroup.races);
        difficultyThresholds = data.difficultyThresholds;
    }

    /// <summary>
    /// The tier &lt;= 5 guard keeps SetDemoForTier inside the four demo slots. For example, tier 6
    /// skips the demo and the multiplayer refresh but is still marked finished, while tier 7 is
    /// only saved.
    /// </summary>
    public void UnlockTier(int tier)
    {
        UnlockedTier = tier;
        if (tier <= 5)
        {
            SetDemoForTier(tier);
            if (MultiplayerController.CanUseMultiplayer())
            {
                MultiplayerController.GetAllDataForTier(false, false);
            }
        }

        if (tier <= 6)
        {
            PromotionManager.Instance.MarkTierFinished(tier);
        }

        Save();
    }

    public RaceTier GetTierData(int tier)
    {
        // Takes a 1-based tier; tier 1 reads tiers[0].
        return tiers[tier - 1];
    }

    public RaceTier[] GetTierDatas()
    {
        return tiers;
    }

    public int TierCount
    {
        get { return tiers.Length; }
    }

    /// <summary>
    /// A forfeit is reported as a loss and does not add to TotalRacesCompleted.
    /// </summary>
    public void RaceForfeited(RaceData race)
    {
        RaceFinished(race, false, false);
    }

    public void RaceFinished(RaceData race, bool hasWon, bool doesRaceCount = true)
    {
        // Only the event that matches the current tutorial step is reported; several steps check
        // the race variant first, so other kinds of race do not move the tutorial on.
        if (!TutorialManager.Instance.IsDone())
        {
            TutorialStep step = TutorialManager.Instance.Step;
            switch (step)
            {
                case TutorialStep.ZeroRacesAfterRanking:
                case TutorialStep.OneRaceAfterRanking:
                case TutorialStep.TwoRacesAfterRanking:
                    TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.FinishedRaceAfterRanking);
                    break;
                case TutorialStep.DailyRace:
                case TutorialStep.DailyRaceExplained:
                    if (race.Variant == RaceVariant.Daily)
                    {
                        TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.DailyRaceFinished);
                    }
                    break;
                case TutorialStep.ZoneRace:
                case TutorialStep.ZoneRaceExplained:
                case TutorialStep.ZoneRaceStarted:
                    if (race.Variant == RaceVariant.Zone)
                    {
                        TutorialManager.Instance.TutorialEventCompleted(hasWon ? TutorialEvent.ZoneRaceWon : TutorialEvent.ZoneRaceLost);
                    }
                    break;
                case TutorialStep.InitialOpponentRace:
                case TutorialStep.InitialOpponentRaceLost:
                    TutorialManager.Instance.TutorialEventCompleted(hasWon ? TutorialEvent.InitialOpponentRaceWon : TutorialEvent.InitialOpponentRaceLost);
                    break;
                case TutorialStep.InfluenceRace:
                case TutorialStep.InfluenceRaceExplained:
                    if (race.Variant == RaceVariant.Influence)
                    {
                        TutorialManager.Instance.TutorialEventCompleted(hasWon ? TutorialEvent.InfluenceRaceWon : TutorialEvent.InfluenceRaceLost);
                    }
                    break;
                case TutorialStep.BossRace:
                case TutorialStep.BossRaceExplained:
                    if (race.Variant == RaceVariant.Boss)
                    {
                        TutorialManager.Instance.TutorialEventCompleted(hasWon ? TutorialEvent.BossRaceWon : TutorialEvent.BossRaceLost);
                    }
                    break;
                case TutorialStep.SoloRace:
                    TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.SoloRaceFinished);
                    break;
            }

            // Once the boss race step is done, any loss also reports LostARace, on top of any step
            // event above.
            if (TutorialManager.Instance.StepIsDone(TutorialStep.BossRace) && !hasWon)
            {
                TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.LostARace);
            }
        }

        if (doesRaceCount)
        {
            TotalRacesCompleted++;
        }

        // Versus results go to VersusManager and never touch tier state or call Save here;
        // tutorial races update no tier at all.
        if (race.Variant == RaceVariant.Versus)
        {
            MonoSingleton<VersusManager>.Instance.RaceFinished((VersusRaceData)race, hasWon);
        }
        else if (race.Variant != RaceVariant.Tutorial)
        {
            // race.Tier is 1-based, as in GetTierData.
            tiers[race.Tier - 1].RaceFinished(race.Variant, hasWon);
            if (race.Variant == RaceVariant.Master)
            {
                bool allMastersWon = true;
                // Checks the first five tiers, so this needs at least five tiers; one unfinished
                // master group is enough to skip the achievement.
                for (int i = 0; i < 5; i++)
                {
                    if (!tiers[i].masterRaceGroup.IsCompleted())
                    {
                        allMastersWon = false;
                    }
                }
                if (allMastersWon)
                {
                    AchievementManager.Instance.AllMasterRacesWon();
                }
            }
            else if (race.Variant == RaceVariant.Daily && DailyManager.Instance.AreAllWon())
            {
                AchievementManager.Instance.AllDailyRacesWon();
            }
            else if (race.Variant == RaceVariant.Boss && race.Tier == 1)
            {
                PromotionManager.Instance.FirstBossRaced();
            }
            else if (race.Variant == RaceVariant.Zone)
            {
                TotalStreetRacesCompleted++;
            }
            else if (race.Variant == RaceVariant.Limited)
            {
                TotalModifiedRacesCompleted++;
            }
            // Versus and tutorial races skip this Save, so their TotalRacesCompleted increment is
            // only stored by the next Save call.
            Save();
        }

        RaceCompletedEvent(race.Variant, hasWon);
    }

    public bool IsModifiedUnlocked()
    {
        // Modified races unlock from tier 3 and Limited races from tier 2.
        return UnlockedTier > 2;
    }

    public bool IsLimitedUnlocked()
    {
        return UnlockedTier > 1;
    }

    /// <summary>
    /// Unlike GetTierData, this index is 0-based: GetBossGroup(0) returns tier 1's group.
    /// </summary>
    public BossRaceGroup GetBossGroup(int tier)
    {
        return tiers[tier].bossRaceGroup;
    }

    public DailyRaceGroup GetDailyRaceGroup(int tier)
    {
        // Always returns the first tier's group, whatever tier is passed, in line with Setup
        // giving DailyManager the races of tier 1 only.
        return tiers[0].dailyRaceGroup;
    }

    /// <summary>
    /// Example: tier 2 sets slot 0, and tier 1 is skipped because tier - 2 is negative. No save
    /// happens here; UnlockTier saves afterwards.
    /// </summary>
    public void SetDemoForTier(int tier)
    {
        if (tier - 2 >= 0)
        {
            pendingTierDemos[tier - 2] = true;
        }
    }

    public void ShownDemoForTier(int tier)
    {
        if (tier - 2 >= 0)
        {
            pendingTierDemos[tier - 2] = false;
        }
        Save();
    }

    /// <summary>
    /// Returns the first set slot as a tier. For example, slots [false,true,true,false] give 3, and
    /// no set slots give null.
    /// </summary>
    public int? GetLowestPendingDemoTier()
    {
        int? lowestTier = null;
        for (int i = 0; i < pendingTierDemos.Length; i++)
        {
            if (pendingTierDemos[i])
            {
                lowestTier = i + 2;
                break;
            }
        }
        return lowestTier;
    }

    /// <summary>
    /// timeDiff is the race time minus the player's time, tested against the tier's thresholds from
    /// largest to smallest. With easyTime 500, challengingTime 250 and hardTime 0, a diff of 400
    /// gives Challenging and a diff of 0 gives Impossible.
    /// </summary>
    public RaceDifficulty CalcRelativeDifficultyByTime(int tier, int raceTime, int playerTime)
    {
        int timeDiff = raceTime - playerTime;
        if (timeDiff > difficultyThresholds[tier - 1].easyTime)
        {
            return RaceDifficulty.Easy;
        }
        if (timeDiff > difficultyThresholds[tier - 1].challengingTime)
        {
            return RaceDifficulty.Challenging;
        }
        if (timeDiff > difficultyThresholds[tier - 1].hardTime)
        {
            return RaceDifficulty.Difficult;
        }
        return RaceDifficulty.Impossible;
    }

    /// <summary>
    /// boss is 0-based but shown 1-based; (2, 0, 3) gives "boss_2_1_3".
    /// </summary>
    public string GetBossAnalyticsId(int tier, int boss, int race)
    {
        return "boss_" + tier + "_" + (boss + 1) + "_" + race;
    }

    /// <summary>
    /// Walks down from the clamped unlocked tier to tier 1 and reports the first tier with any boss
    /// progress, using the last completion's step + 1 as the race number; null if no tier has
    /// progress.
    /// </summary>
    public string GetLastBossAnalyticsId()
    {
        for (int tier = ClampedUnlockedTier; tier > 0; tier--)
        {
            BossRaceGroup bossGroup = tiers[tier - 1].bossRaceGroup;
            if (bossGroup.CurrentTotalStep > 0)
            {
                BossCompletion completion = bossGroup.GetLastBossCompletion();
                return GetBossAnalyticsId(tier, bossGroup.LastBoss, completion.currentStep + 1);
            }
        }
        return null;
    }

    public void RefreshNamesForLang(string langId)
    {
        foreach (RaceTier tier in tiers)
        {
            tier.influenceRaceGroup.RefreshNames(langId);
        }
    }

    /// <summary>
    /// Writes the progress string and the three counters through SaveManager, and also stores the
    /// total race count under a separate PlayerPrefs key, which is flushed to disk at once.
    /// </summary>
    public void Save()
    {
        SaveManager.Instance.SetString(PrefsKey, GetSaveString());
        SaveManager.Instance.SetString(TotalRacesPrefsKey, TotalRacesCompleted.ToString());
        PlayerPrefs.SetString("TMP_PROGRESS", TotalRacesCompleted.ToString());
        PlayerPrefs.Save();
        SaveManager.Instance.SetString(TotalStreetRacesPrefsKey, TotalStreetRacesCompleted.ToString());
        SaveManager.Instance.SetString(TotalModifiedRacesPrefsKey, TotalModifiedRacesCompleted.ToString());
    }

    /// <summary>
    /// The loop leaves a separator after the last tier. With UnlockedTier 3 and two tiers saving a
    /// and b, the builder holds "1;3;a;b;" before RemoveLast.
    /// </summary>
    private string GetSaveString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(SaveVersion).Append(SaveSeparator);
        builder.Append(UnlockedTier).Append(SaveSeparator);
        for (int i = 0; i < tiers.Length; i++)
        {
            builder.Append(tiers[i].GetSaveString()).Append(SaveSeparator);
        }
        builder.RemoveLast();
        return builder.ToString();
    }

    /// <summary>
    /// Any counter that is missing or not a number loads as 0.
    /// </summary>
    public void Load()
    {
        LoadFromString(SaveManager.Instance.GetString(PrefsKey));
        int value = 0;
        TotalRacesCompleted = int.TryParse(SaveManager.Instance.GetString(TotalRacesPrefsKey), out value) ? value : 0;
        TotalStreetRacesCompleted = int.TryParse(SaveManager.Instance.GetString(TotalStreetRacesPrefsKey), out value) ? value : 0;
        TotalModifiedRacesCompleted = int.TryParse(SaveManager.Instance.GetString(TotalModifiedRacesPrefsKey), out value) ? value : 0;
    }

    /// <summary>
    /// The version part, parts[0], is not read. parts[1] goes through int.Parse, which throws on
    /// non-numeric text, and each later part goes to the tier at the same position. An empty or
    /// missing string leaves the tiers as Setup made them and unlocks tier 1.
    /// </summary>
    private void LoadFromString(string loadedString)
    {
        if (!string.IsNullOrEmpty(loadedString))
        {
            string[] parts = loadedString.Split(SaveSeparator);
            UnlockedTier = int.Parse(parts[1]);
            for (int i = 2; i < parts.Length; i++)
            {
                tiers[i - 2].Load(parts[i]);
            }
        }
        else
        {
            UnlockedTier = 1;
        }
    }

    public static string GetTag()
    {
        return "[RaceManager] ";
    }
}
