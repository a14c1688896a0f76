/*
 * Owns the car list from the game data and the player's cars. The owned car ids and the current
 * car are saved under "cars"; each car saves itself under its own key. It also serves the colour
 * and decal tables, watches upgrade and car deliveries, and records the fitted upgrades before a
 * race so that a temporary tuning can be undone afterwards.
 */
using System;
using System.Collections.Generic;
using EventExtensions;
using UnityEngine;

public class CarManager : MonoBehaviour
{
    private const string PrefsKey = "cars";
    private const int SaveVersion = 1;
    /// <summary>
    /// The save string is "version;currentCarId;id1,id2,..."; Save writes it and Load splits it.
    /// </summary>
    private const char SaveSeparator = ';';
    private const char ListSeparator = ',';

    /// <summary>
    /// Singleton. Instance creates it on first use from GameData.instance, which must already be
    /// set.
    /// </summary>
    private static CarManager instance;

    public static event EventDelegate PlayerCarCustomizedEvent;
    public static event EventDelegate PlayerCarUpgradePurchasedEvent;

    public List<Color> decalColors;

    /// <summary>
    /// Upgrades of the car recorded by RecordPreRaceUpgrades; null when nothing is recorded and
    /// after RestorePreRaceUpgrades.
    /// </summary>
    public UpgradeVals? preRacePlayerUpgrades;
    /// <summary>
    /// When set, RefreshPendingDeliveries still marks arrived upgrades as new but does not fit
    /// them.
    /// </summary>
    public bool suppressAutomaticFitting;

    private CarData[] cars;
    private readonly List<PlayerCar> playerCars = new List<PlayerCar>();
    /// <summary>
    /// Upgrade delivery groups that were pending at the last refresh; the next refresh compares
    /// against this list to find arrivals.
    /// </summary>
    private List<PlayerCar.DeliveryGroup> pendingDeliveries = new List<PlayerCar.DeliveryGroup>();
    private string currentPlayerCarId;
    private string preRaceCarId;

    public static CarManager Instance
    {
        get
        {
            if (!instance)
            {
                Create();
            }
            return instance;
        }
    }

    public static void Create()
    {
        if (!instance)
        {
            instance = CreationHelper.SpawnScriptInstance<CarManager>(PersistentAnchor.Get());
            // instance is assigned before Init, so code reached from Init that uses Instance does
            // not spawn a second manager.
            instance.Init();
        }
    }

    private void Init()
    {
        cars = GameData.instance.cars;
        decalColors = new List<Color>(GameData.instance.decalColors);
        foreach (CarData car in cars)
        {
            // Car data is initialised before Load builds the player's cars from it.
            car.Init();
        }
        Load();
    }

    #region Cars
    public CarData GetCar(string id)
    {
        // Returns null for an unknown id. GetCarDecal, GetPartGroup and GetColor(carId, index)
        // dereference this result, so they throw on such an id.
        return Array.Find(cars, c => c.id == id);
    }

    public CarData[] GetCars(Predicate<CarData> match)
    {
        return Array.FindAll(cars, match);
    }

    public CarData[] GetCarsByTier(string tier, bool includeUnbuyable)
    {
        // tier must be a numeric string, since int.Parse throws on anything else. Unbuyable cars
        // are kept only when includeUnbuyable is set.
        int tierNumber = int.Parse(tier);
        return GetCars(c => c.tier == tierNumber && (includeUnbuyable || c.buyable));
    }

    public int GetCarCountForTier(int tier, bool includeUnbuyable)
    {
        return GetCarsByTier(tier.ToString(), includeUnbuyable).Length;
    }

    public CarDecalData GetCarDecal(string carId, string decalId)
    {
        return GetCar(carId).GetCarDecal(decalId);
    }

    public CarPartGroupData GetPartGroup(string carId, string partGroupId)
    {
        return Array.Find(GetCar(carId).partGroups, p => p.id == partGroupId);
    }

    /// <summary>
    /// Several cars can share a model, so this returns the first matching group across them, or
    /// null when none has it.
    /// </summary>
    public CarPartGroupData GetPartGroupForModel(string modelId, string partGroupId)
    {
        foreach (CarData car in cars)
        {
            if (car.modelId == modelId)
            {
                CarPartGroupData group = Array.Find(car.partGroups, p => p.id == partGroupId);
                if (group != null)
                {
                    return group;
                }
            }
        }
        return null;
    }
    #endregion

    #region Colours and decals
    public CarColorPreset GetColor(int colorId)
    {
        // colorId indexes the global colour table directly, so an out-of-range id throws.
        return GameData.instance.carColors[colorId];
    }

    public CarColorPreset GetColor(string carId, int colorIndex)
    {
        // colorIndex is a position in the car's own colorIds list, which gives a global colour id.
        return GetColor(GetCar(carId).colorIds[colorIndex]);
    }

    public Color GetDecalColor(int colorId)
    {
        return decalColors[colorId];
    }

    public DecalData GetDecal(string decalId)
    {
        return Array.Find(GameData.instance.decals, d => d.id == decalId);
    }
    #endregion

    #region Player cars
    public PlayerCar CurrentPlayerCar
    {
        get { return GetPlayerCar(currentPlayerCarId); }
        // Goes through CurrentPlayerCarId, so a car the player does not have is ignored; a null
        // value throws.
        set { CurrentPlayerCarId = value.carId; }
    }

    public string CurrentPlayerCarId
    {
        get { return currentPlayerCarId; }
        set
        {
            // Ids the player does not have are ignored. An accepted id clears the car's new flag
            // and saves at once.
            PlayerCar car = GetPlayerCar(value);
            if (car != null)
            {
                currentPlayerCarId = value;
                car.isNew = false;
                Save();
            }
        }
    }

    public int CurrentPlayerCarTier
    {
        // Throws when the current id matches no player car.
        get { return CurrentPlayerCar.Data.tier; }
    }

    public PlayerCar GetPlayerCar(string carId)
    {
        return playerCars.Find(c => c.carId == carId);
    }

    public PlayerCar[] GetPlayerCars()
    {
        return playerCars.ToArray();
    }

    /// <summary>
    /// Cars still being delivered are left out unless includeDelivering is set.
    /// </summary>
    public PlayerCar[] GetPlayerCarsByTier(int tier, bool includeDelivering = false)
    {
        return playerCars.FindAll(c => c.Data.tier == tier && (includeDelivering || !c.IsBeingDelivered)).ToArray();
    }

    public int GetPlayerCarCountForTier(int tier)
    {
        // Unlike GetPlayerCarsByTier, this count includes cars still being delivered.
        return playerCars.FindAll(c => c.Data.tier == tier).Count;
    }

    public int GetPlayerCarCountForTiers(int[] tiers)
    {
        return playerCars.FindAll(c => Array.IndexOf(tiers, c.Data.tier) >= 0).Count;
    }

    public bool IsCarOwned(string carId)
    {
        PlayerCar car = GetPlayerCar(carId);
        return car != null && car.owned;
    }

    public bool AnyNewCars()
    {
        return playerCars.Exists(c => c.isNew);
    }

    /// <summary>
    /// The delivered car with the best rating among the given tiers, or null when there is none.
    /// </summary>
    public string GetBestPlayerCarForTiers(int[] tiers)
    {
        PlayerCar best = null;
        foreach (PlayerCar car in playerCars)
        {
            // The strict comparison keeps the earlier car in the list when ratings are equal.
            if (Array.IndexOf(tiers, car.Data.tier) >= 0 && !car.IsBeingDelivered && (best == null || car.GetRating() > best.GetRating()))
            {
                best = car;
            }
        }
        return best == null ? null : best.carId;
    }

    public void SelectBestPlayerCarForTiers(int[] tiers)
    {
        string carId = GetBestPlayerCarForTiers(tiers);
        if (carId != null)
        {
            CurrentPlayerCarId = carId;
        }
    }

    /// <summary>
    /// Adds the car to the player's cars. A car without noDelivery and with a delivery time arrives
    /// later; cashSpent counts towards the achievements.
    /// </summary>
    public void BuyCar(string carId, bool setAsCurrent, int cashSpent, bool noDelivery)
    {
        CarData data = GetCar(carId);
        // Unknown or already owned cars are ignored, so a repeated purchase neither duplicates the
        // car nor counts again towards achievements.
        if (data == null || IsCarOwned(carId))
        {
            return;
        }
        PlayerCar car = AddPlayerCar(data);
        if (!noDelivery && data.deliveryTime > 0)
        {
            car.StartDelivery();
            car.Save();
        }
        if (setAsCurrent)
        {
            // Sets the field directly, skipping the property's ownership check and new-flag
            // clearing; the Save below writes it.
            currentPlayerCarId = carId;
        }
        Save();
        if (cashSpent > 0)
        {
            AchievementManager.Instance.CarCashSpent(cashSpent);
        }
        AchievementManager.Instance.CarBought();
        // Schedules a check for when the new car's delivery ends.
        RefreshPendingDeliveries();
    }

    private PlayerCar AddPlayerCar(CarData data)
    {
        PlayerCar car = new PlayerCar();
        car.carId = data.id;
        car.owned = true;
        // A car without colour options falls back to colour id 0.
        car.currentColorId = data.colorIds.Length > 0 ? data.colorIds[0] : 0;
        car.SetCurrentPartGroupToDefault();
        car.SetCurrentDecalToDefault();
        playerCars.Add(car);
        return car;
    }
    #endregion

    #region Signals
    public void MarkPlayerCarCustomized()
    {
        PlayerCarCustomizedEvent.Fire();
    }

    public void MarkPlayerCarUpgraded()
    {
        PlayerCarUpgradePurchasedEvent.Fire();
    }
    #endregion

    #region Deliveries
    /// <summary>
    /// Marks the cars and upgrades whose delivery ended since the last check as new, fits arrived
    /// upgrades unless fitting is suppressed, and checks again when the next delivery ends.
    /// </summary>
    public void RefreshPendingDeliveries()
    {
        // Drops any scheduled check first, so that after each refresh at most one timer is
        // pending.
        CancelInvoke("RefreshPendingDeliveries");
        List<PlayerCar.DeliveryGroup> stillPending = new List<PlayerCar.DeliveryGroup>();
        int nextSeconds = int.MaxValue;
        foreach (PlayerCar car in playerCars)
        {
            // Collects every upgrade group still in transit, across all cars.
            car.AddPendingDeliveriesTo(stillPending);
            if (car.IsBeingDelivered)
            {
                // deliveryWasActive remembers that the car was in transit at the last refresh.
                // Once it no longer is, the car is flagged as new and for analytics a single time.
                car.deliveryWasActive = true;
                nextSeconds = Mathf.Min(nextSeconds, car.DeliverySeconds);
            }
            else if (car.deliveryWasActive)
            {
                car.deliveryWasActive = false;
                car.isNew = true;
                car.reportToAnalytics = true;
            }
        }
        // A group pending last time but missing now has arrived. Example: an engine group pending
        // on car A before and absent from stillPending now makes A's engine status new and, unless
        // suppressed, fits it.
        foreach (PlayerCar.DeliveryGroup group in pendingDeliveries)
        {
            PlayerCar car = GetPlayerCar(group.id);
            // Matches on both car id and upgrade type; cars no longer present are skipped.
            if (car != null && !stillPending.Exists(g => g.id == group.id && g.type == group.type))
            {
                car.upgradeStatuses[group.type].isNew = true;
                if (!suppressAutomaticFitting)
                {
                    car.FitNewUpgrades();
                }
            }
        }
        foreach (PlayerCar.DeliveryGroup group in stillPending)
        {
            nextSeconds = Mathf.Min(nextSeconds, group.time);
        }
        pendingDeliveries = stillPending;
        // nextSeconds stays int.MaxValue when nothing is in transit, and then no check is
        // scheduled.
        if (nextSeconds < int.MaxValue)
        {
            // Adds one second to the nearest remaining time, so the check lands after that
            // delivery is due; for example, 30 s left schedules a check in 31 s.
            Invoke("RefreshPendingDeliveries", nextSeconds + 1);
        }
    }

    public void ReportCarDeliveriesToAnalytics()
    {
        foreach (PlayerCar car in playerCars)
        {
            // Only clears the per-car flags that are set when a delivery arrives.
            car.reportToAnalytics = false;
        }
    }
    #endregion

    #region Race preparation
    public void RecordPreRaceUpgrades()
    {
        // The car id is recorded too, so a restore applies to that car even if the player switches
        // cars meanwhile.
        preRaceCarId = currentPlayerCarId;
        preRacePlayerUpgrades = CurrentPlayerCar.GetUsedUpgrades();
    }

    public void RestorePreRaceUpgrades()
    {
        PlayerCar car = GetPlayerCar(preRaceCarId);
        if (car != null && preRacePlayerUpgrades != null)
        {
            car.SetAllUpgrades(preRacePlayerUpgrades.Value);
        }
        // Cleared either way, so a second restore does nothing.
        preRacePlayerUpgrades = null;
    }

    /// <summary>
    /// Fits the owned stages, then steps down the stages that cost the least rating until the car's
    /// rating is no higher than maxRating.
    /// </summary>
    public void AutoAdjustCurrentPlayerCar(int maxRating)
    {
        PlayerCar car = CurrentPlayerCar;
        CarData data = car.Data;
        UpgradeType[] types = (UpgradeType[])Enum.GetValues(typeof(UpgradeType));
        UpgradeVals vals = new UpgradeVals();
        foreach (UpgradeType type in types)
        {
            // Starts from the highest owned stage of each upgrade type.
            vals[type] = car.GetMaxOwnedStage(type, false);
        }
        // Each round lowers by one stage the type whose top stage adds the least rating. Example:
        // if engine stage 3 adds 5 over stage 2 and tyre stage 2 adds 2 over stage 1, the tyres
        // drop to stage 1 first.
        while (data.GetUpgradedRating(vals) > maxRating)
        {
            UpgradeType? cheapest = null;
            int cheapestLoss = int.MaxValue;
            foreach (UpgradeType type in types)
            {
                if (vals[type] > 0)
                {
                    int loss = data.GetUpgradeRating(type, vals[type]) - data.GetUpgradeRating(type, vals[type] - 1);
                    // Stages adding no rating are never lowered, since dropping them would not
                    // reduce the rating. On equal losses, the type that comes first in the enum is
                    // kept.
                    if (loss > 0 && loss < cheapestLoss)
                    {
                        cheapest = type;
                        cheapestLoss = loss;
                    }
                }
            }
            if (cheapest == null)
            {
                // Stops when no stage can be lowered to reduce the rating, which can leave the
                // rating above maxRating.
                break;
            }
            vals[cheapest.Value]--;
        }
        car.SetAllUpgrades(vals);
    }
    #endregion

    #region Load and save
    public void Load()
    {
        // Cancels the timer and resets all state first, so Load can be called again to reload from
        // the save.
        CancelInvoke("RefreshPendingDeliveries");
        playerCars.Clear();
        pendingDeliveries.Clear();
        preRacePlayerUpgrades = null;
        currentPlayerCarId = null;
        string saved = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(saved))
        {
            string[] fields = saved.Split(SaveSeparator);
            // fields[0], the version, is not read; a saved string with fewer than three fields
            // throws here.
            currentPlayerCarId = fields[1];
            if (fields[2].Length > 0)
            {
                foreach (string id in fields[2].Split(ListSeparator))
                {
                    // Ids no longer in the game data are dropped.
                    if (GetCar(id) != null)
                    {
                        playerCars.Add(PlayerCar.Load(id));
                    }
                }
            }
        }
        // With no saved cars, the first car in the game data is given to the player, made current
        // and saved straight away.
        if (playerCars.Count == 0 && cars.Length > 0)
        {
            AddPlayerCar(cars[0]);
            currentPlayerCarId = cars[0].id;
            Save();
        }
        // A saved current id the player no longer has falls back to the first player car.
        if (GetPlayerCar(currentPlayerCarId) == null && playerCars.Count > 0)
        {
            currentPlayerCarId = playerCars[0].carId;
        }
        // pendingDeliveries is empty at this point, so upgrades already delivered are not reported
        // as newly arrived on load.
        RefreshPendingDeliveries();
    }

    private void Save()
    {
        List<string> ids = playerCars.ConvertAll(c => c.carId);
        // Example: version 1, current car "a" and cars a and b give "1;a;a,b".
        SaveManager.Instance.SetString(PrefsKey, SaveVersion + ";" + currentPlayerCarId + ";" + string.Join(ListSeparator.ToString(), ids.ToArray()));
    }
    #endregion
}
