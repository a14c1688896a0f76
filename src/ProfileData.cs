/*
 * Keeps lifetime player statistics in static properties and two dictionaries, stored as one
 * delimited string under the "profile" key through SaveManager. Each mutator changes its counters
 * and then calls Save, which rewrites the whole string. Load first resets everything and then
 * parses that string, so anything added before Load is discarded.
 */
using System.Collections.Generic;
using System.Text;

public static class ProfileData
{
    private const string PrefsKey = "profile";
    /// <summary>
    /// Written as field 0 of the saved string. Load skips this field and does not check it.
    /// </summary>
    private const int Version = 1;
    /// <summary>
    /// Top-level fields are split on ';'. Each dictionary is stored as key,value items joined by
    /// '|'.
    /// </summary>
    private const char SaveSeparator = ';';
    private const char ListSeparator = '|';
    private const char PairSeparator = ',';

    public static long CashEarned { get; private set; }
    public static long PremiumEarned { get; private set; }
    public static long VersusEarned { get; private set; }
    public static long XpEarned { get; private set; }
    public static long UpgradeCashSpent { get; private set; }
    public static long UpgradePremiumSpent { get; private set; }
    public static int PowerBoostsUsed { get; private set; }
    public static int EarlyShifts { get; private set; }
    public static int PerfectShifts { get; private set; }
    public static int LateShifts { get; private set; }
    public static int RacesCompleted { get; private set; }

    /// <summary>
    /// Best times in milliseconds, keyed by GetBestKey.
    /// </summary>
    private static Dictionary<string, int> bestTimes = new Dictionary<string, int>();
    private static Dictionary<string, int> winsByCar = new Dictionary<string, int>();

    public static void AddReward(Reward reward)
    {
        CashEarned += reward.Cash;
        PremiumEarned += reward.PremiumCurrency;
        VersusEarned += reward.VersusCurrency;
        XpEarned += reward.Xp;
        Save();
        // The achievement is notified only when the reward includes cash, and it receives the
        // lifetime cash total.
        if (reward.Cash > 0)
        {
            AchievementManager.Instance.CashEarned(CashEarned);
        }
    }

    public static void AddPremium(int amount)
    {
        PremiumEarned += amount;
        Save();
    }

    public static void AddUpgradeCashSpent(int amount)
    {
        UpgradeCashSpent += amount;
        Save();
    }

    public static void AddUpgradePremiumSpent(int amount)
    {
        UpgradePremiumSpent += amount;
        Save();
    }

    public static void AddPowerBoost()
    {
        PowerBoostsUsed++;
        Save();
    }

    public static void AddShifts(int early, int perfect, int late)
    {
        EarlyShifts += early;
        PerfectShifts += perfect;
        LateShifts += late;
        Save();
    }

    public static int GetWinsWithCar(string carId)
    {
        int wins;
        // A null car id returns 0 before the lookup, because Dictionary.TryGetValue throws on a
        // null key.
        return carId != null && winsByCar.TryGetValue(carId, out wins) ? wins : 0;
    }

    /// <summary>
    /// Returns true when the time beats the player's best for that distance and tier.
    /// </summary>
    public static bool RaceCompleted(RaceDistance distance, int timeMillis, int tier, string carId)
    {
        // Counts every call, including calls with a time of zero or less.
        RacesCompleted++;
        string key = GetBestKey(distance, tier);
        int best;
        // A time of zero or less is never a best. A key with no entry accepts any positive time.
        // For example, with 12000 stored, 11500 returns true and replaces it, while 12000 returns
        // false because a tie does not count.
        bool isBest = timeMillis > 0 && (!bestTimes.TryGetValue(key, out best) || timeMillis < best);
        if (isBest)
        {
            bestTimes[key] = timeMillis;
        }
        // The car's own best time is kept separately and updated whenever the car is found and the
        // time is positive.
        PlayerCar car = CarManager.Instance.GetPlayerCar(carId);
        if (car != null && timeMillis > 0)
        {
            car.TrySettingBestTime(distance, timeMillis);
        }
        Save();
        return isBest;
    }

    public static void RaceWonWithCar(string carId)
    {
        if (string.IsNullOrEmpty(carId))
        {
            return;
        }
        winsByCar[carId] = GetWinsWithCar(carId) + 1;
        Save();
    }

    private static string GetBestKey(RaceDistance distance, int tier)
    {
        // For example, tier 2 with RaceDistance.Half (value 1) gives "2-1".
        return tier + "-" + (int)distance;
    }

    public static void Load()
    {
        Reset();
        string saved = SaveManager.Instance.GetString(PrefsKey);
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }
        // Field map: f[0] is the version, f[1] to f[11] are the counters in Save's order, f[12]
        // holds best times and f[13] holds wins. Reset has already run, so if parsing throws
        // partway, the fields read so far are kept and the rest stay zero.
        string[] f = saved.Split(SaveSeparator);
        CashEarned = long.Parse(f[1]);
        PremiumEarned = long.Parse(f[2]);
        VersusEarned = long.Parse(f[3]);
        XpEarned = long.Parse(f[4]);
        UpgradeCashSpent = long.Parse(f[5]);
        UpgradePremiumSpent = long.Parse(f[6]);
        PowerBoostsUsed = int.Parse(f[7]);
        EarlyShifts = int.Parse(f[8]);
        PerfectShifts = int.Parse(f[9]);
        LateShifts = int.Parse(f[10]);
        RacesCompleted = int.Parse(f[11]);
        LoadPairs(f[12], bestTimes);
        LoadPairs(f[13], winsByCar);
    }

    private static void Reset()
    {
        CashEarned = PremiumEarned = VersusEarned = XpEarned = UpgradeCashSpent = UpgradePremiumSpent = 0;
        PowerBoostsUsed = EarlyShifts = PerfectShifts = LateShifts = RacesCompleted = 0;
        bestTimes = new Dictionary<string, int>();
        winsByCar = new Dictionary<string, int>();
    }

    private static void LoadPairs(string saved, Dictionary<string, int> target)
    {
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }
        // Each item is "key,value". A repeated key overwrites the earlier value.
        foreach (string item in saved.Split(ListSeparator))
        {
            string[] pair = item.Split(PairSeparator);
            target[pair[0]] = int.Parse(pair[1]);
        }
    }

    private static void AppendPairs(StringBuilder builder, Dictionary<string, int> source)
    {
        // The first flag puts '|' only between items. An empty dictionary writes nothing, which
        // LoadPairs reads back as empty.
        bool first = true;
        foreach (KeyValuePair<string, int> pair in source)
        {
            if (!first)
            {
                builder.Append(ListSeparator);
            }
            builder.Append(pair.Key).Append(PairSeparator).Append(pair.Value);
            first = false;
        }
    }

    private static void Save()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(Version).Append(SaveSeparator);
        builder.Append(CashEarned).Append(SaveSeparator).Append(PremiumEarned).Append(SaveSeparator);
        builder.Append(VersusEarned).Append(SaveSeparator).Append(XpEarned).Append(SaveSeparator);
        builder.Append(UpgradeCashSpent).Append(SaveSeparator).Append(UpgradePremiumSpent).Append(SaveSeparator);
        builder.Append(PowerBoostsUsed).Append(SaveSeparator).Append(EarlyShifts).Append(SaveSeparator);
        builder.Append(PerfectShifts).Append(SaveSeparator).Append(LateShifts).Append(SaveSeparator);
        builder.Append(RacesCompleted).Append(SaveSeparator);
        AppendPairs(builder, bestTimes);
        // This separator is always written. With both dictionaries empty, the string ends
        // "...;5;;", so f[12] and f[13] still exist as empty strings.
        builder.Append(SaveSeparator);
        AppendPairs(builder, winsByCar);
        SaveManager.Instance.SetString(PrefsKey, builder.ToString());
    }
}
