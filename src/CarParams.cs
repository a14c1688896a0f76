/*
 * Holds one car's configuration and derives its stats and rating from the CarManager definition.
 * Results are cached until the object is marked dirty; SetUpgrades marks it dirty, but direct
 * field writes do not. It converts to and from CarDescriptor, builds CarEngineParams for
 * simulation, and caches one simulated completion time.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.Networking;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class CarParams
{
    // Needs to be mutable to support CarStatsBreakdown
    public string id = "1";
    public UpgradeVals upgradeLevels;

    public const int RandomColorId = -1;
    /// <summary>
    /// The default of -1 means random; GetColor resolves it.
    /// </summary>
    public int colorId = RandomColorId;

    public const string RandomDecalId = "random";
    public string decalId = "1";
    public int decalColorId;

    StatGroup stats;
    int rating;
    /// <summary>
    /// Starts true, so the first read of Stats or Rating runs Refresh.
    /// </summary>
    bool dirty = true;

    [DefaultValue(100)]
    public int powerMultPercent = 100;


    [DefaultValue(100)]
    public int baseEngineMultPercent = 100;

    [DefaultValue(-1)]
    public int ratingOverride = -1; // for AI performance curves

    [DefaultValue(null)]
    public string partGroupId;

    [DefaultValue(false)]
    public bool isBoosted; // it's just a status for analytics

    /// <summary>
    /// Null until GetSimTime runs; Clone copies it along with the other fields.
    /// </summary>
    int? simdPlayerTime; // speedometer, stores simulatin result for player

    public StatGroup Stats
    {
        get
        {
            if (dirty)
            {
                Refresh();
            }
            return stats;
        }
    }

    public int Rating
    {
        get
        {
            if (dirty)
            {
                Refresh();
            }
            return rating;
        }
    }

    public int TotalPowerMultPercent
    {
        get
        {
            if (isBoosted)
            {
                // Integer math: a powerMultPercent of 100 with a help percent of 150 gives 150.
                return powerMultPercent * (int)GameData.instance.mechanic.helpPowerMultiplierPercent / 100;
            }
            else
            {
                return powerMultPercent;
            }
        }
    }

    public bool IsValid()
    {
        return !string.IsNullOrEmpty(id);
    }

    /// <summary>
    /// An empty or "0" decal id is replaced by the definition's default decal; an unavailable id is
    /// kept as it is.
    /// </summary>
    public void Refresh()
    {
        var def = CarManager.Instance.GetCar(id);
        stats = def.GetUpgradedStats(upgradeLevels);
        rating = def.GetUpgradedRating(upgradeLevels);

        // Ensure decal config
        if (string.IsNullOrEmpty(decalId) || decalId == "0")
        {
            decalId = def.GetDefaultCarDecal().decalId;
        }
        else if (!def.IsDecalAvailable(decalId))
        {
            // Leave original value, default decal texture will be rendered
        }

        dirty = false;
    }

    public void SetUpgrades(UpgradeVals upgradeLevels)
    {
        this.upgradeLevels = upgradeLevels;
        dirty = true;
    }

    public bool IsColorRandom()
    {
        return colorId == RandomColorId;
    }

    public void SetColorId(int id)
    {
        this.colorId = id;
    }

    /// <summary>
    /// A random color is drawn once and stored in colorId, so later calls return the same preset.
    /// </summary>
    public CarColorPreset GetColor()
    {
        if (IsColorRandom())
        {
            var def = CarManager.Instance.GetCar(id);
            colorId = def.colorIds.GetRandom();
        }

        return CarManager.Instance.GetColor(colorId);
    }

    /// <summary>
    /// A random decal is drawn again on every call and is never stored.
    /// </summary>
    public string GetDecalId()
    {
        if (IsDecalRandom())
        {
            var def = CarManager.Instance.GetCar(id);
            return def.decals.GetRandom().decalId;
        }

        return decalId;
    }

    public bool IsDecalRandom()
    {
        return decalId == RandomDecalId;
    }

    public CarDecalData GetCarDecal()
    {
        var def = CarManager.Instance.GetCar(id);
        return def.GetCarDecal(decalId);
    }

    public CarPartGroupData GetCarPartGroup()
    {
        if(string.IsNullOrEmpty(partGroupId))
        {
            return null;
        }

        return CarManager.Instance.GetPartGroup(id, partGroupId);
    }

    public Color GetDecalColor()
    {
        return CarManager.Instance.GetDecalColor(decalColorId);
    }

    public CarEngineParams GetEngineParams()
    {
        return GetEngineParams(TotalPowerMultPercent, baseEngineMultPercent);
    }

    public CarEngineParams GetEngineParams(int powerMultPercent, int baseEngineMultPercent)
    {
        var result = new CarEngineParams();
        StatGroup stats = Stats;
        result.stats = stats;

        // The multiplier is the percent divided by 100 in FInt.
        result.powerMultiplier = ((FInt)powerMultPercent) / 100;

        var def = CarManager.Instance.GetCar(id);
        result.engineProfile = def.GetEngineProfile(upgradeLevels.engine);
        // Power is reduced by a share of the definition's base power, not the upgraded power: a
        // base of 200 at 80 percent subtracts 40.
        if(baseEngineMultPercent != 100)
        {
            int toSubtract = def.stats.power * (100 - baseEngineMultPercent) / 100;
            result.stats.power -= toSubtract;
        }

        result.revPower = GetRevPower();

        return result;
    }

    int GetRevPower()
    {
        int basePower = Stats.power;

        if (GameData.instance.revPowerCompressionEnabled)
        {
            var comprSet = GameData.instance.revPowerCompression;
            basePower = comprSet.GetCompressedValue(basePower);
        }

        return basePower;
    }

    /// <summary>
    /// The first call simulates a clone over RaceDistance.Quarter and caches the result; force runs
    /// the simulation again.
    /// </summary>
    public int GetSimTime(bool force = false)
    {
        if (!simdPlayerTime.HasValue || force)
        {
            var sim = new GameSimulator();
            sim.Setup(this.Clone(), RaceDistance.Quarter, -1);
            simdPlayerTime = sim.SimulateCompletionTime(100, null);
        }

        return (int)simdPlayerTime;
    }

    /// <summary>
    /// Only these seven fields survive a round trip through CarDescriptor; the multipliers,
    /// ratingOverride and caches are not carried.
    /// </summary>
    public CarDescriptor GetDescriptor()
    {
        return new CarDescriptor()
        {
            id = this.id,
            upgrades = this.upgradeLevels,
            colorId = this.colorId,
            decalId = this.decalId,
            decalColorId = this.decalColorId,
            partGroupId = this.partGroupId,
            usesBoost = this.isBoosted
        };
    }

    public static CarParams FromDescriptor(CarDescriptor def)
    {
        return new CarParams()
        {
            id = def.id,
            upgradeLevels = def.upgrades,
            colorId = def.colorId,
            decalId = def.decalId,
            decalColorId = def.decalColorId,
            partGroupId = def.partGroupId,
            isBoosted = def.usesBoost
        };
    }

    public CarParams Clone()
    {
        // MemberwiseClone makes a shallow copy that includes the dirty flag, cached stats and
        // simulated time.
        return MemberwiseClone() as CarParams;
    }

    public override string ToString()
    {
        return string.Format("[CarParams: id={0}, decalId={1}, upgradeLevels={2}, colorId={3}, partGroupId={4}]", id, decalId, upgradeLevels, colorId, partGroupId);
    }
}
