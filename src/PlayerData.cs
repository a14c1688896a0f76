/*
 * Holds the player's profile as static state: currencies, level and Xp, fuel, fuel upgrades,
 * mechanic races and a few flags. Most mutators change a value, call Save and fire ChangedEvent.
 * Save writes the numeric fields through SaveManager as one dot-separated string, and level, name
 * and PlayfabCustomId also go under their own keys. Fuel is kept directly in PlayerPrefs and
 * written on every assignment. Load, or Reset when nothing is stored, must run first, and level
 * and starting values come from GameData.instance.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using EventExtensions;
using UnityEngine;

public static class PlayerData
{
    private const string PrefsKey = "player";
    private const string LevelPrefsKey = "playerlevel";
    private const string NamePrefsKey = "playername";
    private const string FacebookTokenPrefsKey = "fb_token";
    private const string PlayfabCustomIdPrefsKey = "pf_id";
    
    private const int Version = 2;

    /// <summary>
    /// The cap is 10 normally and 15 once the tank extension is set, and both RefillFuel and
    /// AddFuel's clamp use it.
    /// </summary>
    public static int MaxFuel
    {
        get { return FuelTankExtension ? 15 : 10; }
    }

    public static bool PremiumMode { get; private set; }
    public static ObscuredInt Cash { get; private set; }
    public static ObscuredInt PremiumCurrency { get; private set; }
    public static ObscuredInt VersusCurrency { get; private set; }
    public static ObscuredInt Level { get; private set; }
    public static ObscuredInt Xp { get; private set; }

    /// <summary>
    /// Has no backing field: each get reads PlayerPrefs, falling back to MaxFuel when the key is
    /// absent, and each set writes and flushes it. UnlimitedFuel makes every get return MaxFuel.
    /// </summary>
    public static ObscuredInt Fuel
    {
        get { return UnlimitedFuel ? MaxFuel : PlayerPrefs.GetInt("NEW_LOCAL_FUEL_VAL", MaxFuel); }
        private set
        {
            PlayerPrefs.SetInt("NEW_LOCAL_FUEL_VAL", (int)value);
            PlayerPrefs.Save();
        }
    }
    public static bool FuelTankExtension { get; private set; }
    public static bool UnlimitedFuel { get; private set; }
    public static ObscuredInt MechanicRaces { get; private set; }

    /// <summary>
    /// Capped at 0.99, so 150 Xp against 100 needed gives 0.99 rather than 1.5. NextLevelXP never
    /// returns less than 1, which keeps the division defined.
    /// </summary>
    public static float LevelProgress
    {
        get { return Mathf.Clamp((float)Xp / NextLevelXP(), 0f, 0.99f); }
    }

    public static string Name { get; private set; }
    public static string PlayfabCustomId { get; private set; }

    public static bool ReceivedRewardForFacebook { get; private set; }

    public static event EventDelegate ChangedEvent;
    public static event EventDelegate<int> FuelUsedEvent;
    public static event EventDelegate FuelTankExtendedEvent;
    public static event EventDelegate UnlimitedFuelBoughtEvent;

    public static void Refresh()
    {
        ChangedEvent.Fire();
    }

    /// <summary>
    /// Without allowOverflow the amount is clamped to the room left, so Fuel 8 of 10 with amount 5
    /// adds 2, and a negative amount adds nothing. With allowOverflow, any positive amount is added
    /// even past MaxFuel.
    /// </summary>
    public static void AddFuel(int amount, bool allowOverflow = false)
    {
        int difference = amount;
        
        if (!allowOverflow)
        {
            difference = Mathf.Clamp(amount, 0, MaxFuel - Fuel);
        }

        if (difference > 0)
        {
            Fuel += difference;
            Save();
            ChangedEvent.Fire();
        }
    }

    public static bool CanSpendFuel(int amount)
    {
        return Fuel >= amount;
    }

    /// <summary>
    /// With UnlimitedFuel, Fuel reads as MaxFuel, so amounts up to the cap pass the check and
    /// nothing is deducted, yet FuelUsedEvent still fires.
    /// </summary>
    public static bool TrySpendingFuel(int amount, bool refresh = true)
    {
        if (CanSpendFuel(amount))
        {
            if (!UnlimitedFuel)
            {
                Fuel -= amount;
            }
            FuelUsedEvent.Fire(amount);
            Save();
            if (refresh)
                ChangedEvent.Fire();
            return true;
        }
        return false;
    }

    public static bool IsFuelFull()
    {
        return Fuel >= MaxFuel;
    }

    public static void RefillFuel()
    {
        Fuel = MaxFuel;
        Save();
        ChangedEvent.Fire();
    }

    /// <summary>
    /// The flag is set before RefillFuel so the refill uses the cap of 15, and RefillFuel's Save
    /// stores the flag.
    /// </summary>
    public static void SetTankExtended()
    {
        FuelTankExtension = true;
        FuelTankExtendedEvent.Fire();
        RefillFuel();
    }

    public static void SetUnlimitedFuel()
    {
        UnlimitedFuel = true;
        UnlimitedFuelBoughtEvent.Fire();
        RefillFuel();
    }

    public static void SetMechanicRaces(int races)
    {
        MechanicRaces = races;
        Save();
    }

    /// <summary>
    /// Does nothing at zero, so this method never drives the count below zero.
    /// </summary>
    public static void SpendMechanicRace()
    {
        if (MechanicRaces > 0)
        {
            MechanicRaces--;
            Save();
        }
    }
    
    /// <summary>
    /// Adds all four amounts as given without checking signs and does not award levels, which
    /// IsLevelPending and AwardLevel handle.
    /// </summary>
    public static void AddReward(Reward reward, bool refresh = true)
    {
        Cash += reward.Cash;
        PremiumCurrency += reward.PremiumCurrency;
        VersusCurrency += reward.VersusCurrency;
        Xp += reward.Xp;
        Save();
        
        if(refresh)
            ChangedEvent.Fire();
    }
    
    public static void AddCurrency(CurrencyType type, int amount)
    {
        ChangeCurrencyAmount(type, amount);
        Save();
        ChangedEvent.Fire();
    }
    
    public static bool CanSpendCurrency(CurrencyType type, int amount)
    {
        return GetCurrencyAmount(type) >= amount;
    }

    public static bool TrySpendingCurrency(CurrencyType type, int amount)
    {
        if (CanSpendCurrency(type, amount))
        {
            ChangeCurrencyAmount(type, -amount);
            Save();
            ChangedEvent.Fire();
            return true;
        }

        return false;
    }
    
    public static bool CanSpendResources(Price price)
    {
        if (Cash >= price.Cash && PremiumCurrency >= price.PremiumCurrency && VersusCurrency >= price.VersusCurrency)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deducts the three currencies only after every one is covered, so a price is paid in full or
    /// not at all.
    /// </summary>
    public static bool TrySpendingResources(Price price)
    {
        if (CanSpendResources(price))
        {
            PremiumCurrency -= price.PremiumCurrency;
            Cash -= price.Cash;
            VersusCurrency -= price.VersusCurrency;
            Save();
            ChangedEvent.Fire();
            return true;
        }

        return false; 
    }

    /// <summary>
    /// Types other than these three read as 0 here and are ignored by SetCurrencyAmount.
    /// </summary>
    private static int GetCurrencyAmount(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.Cash:
                return Cash;
            case CurrencyType.Premium:
                return PremiumCurrency;
            case CurrencyType.Versus:
                return VersusCurrency;
            default: 
                return 0;
        }
    }

    private static void SetCurrencyAmount(CurrencyType type, int amount)
    {
        switch (type)
        {
            case CurrencyType.Cash:
                Cash = amount;
                break;
            case CurrencyType.Premium:
                PremiumCurrency = amount;
                break;
            case CurrencyType.Versus:
                VersusCurrency = amount;
                break;
        }
    }
    
    private static void ChangeCurrencyAmount(CurrencyType type, int amountDelta)
    {
        if (amountDelta != 0)
        {
            SetCurrencyAmount(type, GetCurrencyAmount(type) + amountDelta);
        }
    }
    
    public static void AddExp(int amount)
    {
        Xp += amount;
        Save();
        ChangedEvent.Fire();
    }

    public static bool IsLevelPending()
    {
        return Xp >= NextLevelXP();
    }
    
    /// <summary>
    /// Awards one level per call and carries surplus Xp, so 250 Xp with 100 required leaves 150 and
    /// one level. Level data comes from the level being left, before the increment, and returns
    /// null when Xp falls short.
    /// </summary>
    public static PlayerLevelData AwardLevel()
    {
        var requiredXp = NextLevelXP();
        
        if(Xp >= requiredXp)
        {
            Xp -= requiredXp;
            var levelData = GameData.instance.GetLevelData(Level);
            if (levelData.refillFuel)
            {
                RefillFuel();
            }
            Level++;
            Save();
            ChangedEvent.Fire();
            
            return levelData;
        }
        
        return null;
    }
    
    public static int NextLevelXP()
    {
        var result =GameData.instance.GetLevelData(Level).xpToNextLevel;
        return result <= 0 ? 1 : result;
    }
    
    public static bool IsPremium()
    {
        return PremiumMode;
    }
    
    public static void SetPremium()
    {
        PremiumMode = true;
        Save();
    }
    
    public static void SetName(string name)
    {
        Name = name; 
        Save();
    }

    public static void SetReceivedFacebookReward(bool received)
    {
        ReceivedRewardForFacebook = received;
        Save();
    }
    public static void SetPlayfabCustomId(string id)
    {
        PlayfabCustomId = id;
        Save();
    }
    
    /// <summary>
    /// Field positions are 0 version, 1 cash, 2 premium currency, 3 level, 4 Xp, 5 premium flag, 6
    /// tank flag and 8 mechanic races. Positions 9 unlimited fuel, 10 versus currency and 11 reward
    /// flag are optional for shorter strings. Position 7 is not read back, since Fuel lives under
    /// its own key. An exception keeps the fields assigned so far and skips name, id and version
    /// update.
    /// </summary>
    private static void Load(string loadedString)
    {
        try

        {
            var data = Helper.ParseStringToIntArray(loadedString, '.');

            var version = data[0];
            Cash = data[1];
            PremiumCurrency = data[2];
            Level = data[3];
            Xp = data[4];
            PremiumMode = data[5] == 1;
            FuelTankExtension = data[6] == 1;
            MechanicRaces = data[8];
            if (data.Length > 9)
            {
                UnlimitedFuel = data[9] == 1;
            }
            if (data.Length > 10)
            {
                VersusCurrency = data[10];
            }

            if (data.Length > 11)
            {
                ReceivedRewardForFacebook = data[11] == 1;
            }

            Name = SaveManager.Instance.GetString(NamePrefsKey);
            PlayfabCustomId = SaveManager.Instance.GetString(PlayfabCustomIdPrefsKey);

            UpdateSaveFromVersion(version);
            
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// An empty stored string leads to Reset, which itself writes only the fuel key.
    /// </summary>
    public static void Load()
    {
        var loadedString = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(loadedString))
        {
            Load(loadedString);
        }
        else
        {
            Reset();
        }
    }

    private static string GetSaveString()
    {
        // Field order must match the positions read in Load, and a flag reads back as set only
        // when its part equals 1.
        return Version + "." + Cash + "." + PremiumCurrency + "." + Level + "." + Xp + "." + PremiumMode.ToBit() + "." + FuelTankExtension.ToBit() + "." + Fuel + "." + MechanicRaces + "." + UnlimitedFuel.ToBit() + "." + VersusCurrency + "." + ReceivedRewardForFacebook.ToBit();
    }

    private static void Save()
    {
        SaveManager.Instance.SetString(PrefsKey, GetSaveString());
        SaveManager.Instance.SetString(LevelPrefsKey, Level.ToString());
        SaveManager.Instance.SetString(NamePrefsKey, Name);
        SaveManager.Instance.SetString(PlayfabCustomIdPrefsKey, PlayfabCustomId);
    }

    /// <summary>
    /// The tank flag is cleared before Fuel is assigned, so the starting fuel uses the base cap of
    /// 10.
    /// </summary>
    public static void Reset()
    {
        var startingCurrency = GameData.instance.startingCurrency;
        Cash = startingCurrency.cashAmount;
        PremiumCurrency = startingCurrency.premiumAmount;
        VersusCurrency = startingCurrency.versusAmount;
        FuelTankExtension = false;
        UnlimitedFuel = false;
        Fuel = MaxFuel;
        Level = 1;
        Xp = 0;
        PremiumMode = false;
        MechanicRaces = 0;
        ReceivedRewardForFacebook = false;
        Name = string.Empty;
        PlayfabCustomId = null;
    }
    
    /// <summary>
    /// Saves of version 1 or lower receive the starting versus currency once, and the next Save
    /// writes version 2, so later loads skip this step.
    /// </summary>
    private static void UpdateSaveFromVersion(int version)
    {
        if (version != Version && version <= 1)
        {
            VersusCurrency += GameData.instance.startingCurrency.versusAmount;
        }
    }

    /// <summary>
    /// Log prefix such as "[PlayerData] ", and the overload gives "[PlayerData/subtag] ".
    /// </summary>
    public static string GetTag()
    {
        return "[" + typeof(PlayerData).Name + "] ";
    }

    public static string GetTag(string subtag)
    {
        return "[" + typeof(PlayerData).Name + "/" + subtag + "] ";
    }
    
    //Debug
    public static void DebugClear()
    {
        Cash = 0;
        PremiumCurrency = 0;
        VersusCurrency = 0;
        Fuel = 0;
        UnlimitedFuel = false;

        ChangedEvent.Fire();
        Save();
    }

    public static void DebugSet(int cash, int premium)
    {
        // Fires ChangedEvent without Save, so these values are stored only by a later saving call.
        Cash = cash;
        PremiumCurrency = premium;
        ChangedEvent.Fire();
    }
}
