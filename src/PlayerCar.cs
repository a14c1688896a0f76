/*
 * Models one owned car and writes it to a single semicolon-delimited save string kept under a key
 * built from the car id. Each upgrade type has a status with an unlocked level, a used (fitted)
 * level and its own delivery timer. Rating, stats and engine profile all come from the used levels
 * together with the car's static data, which is fetched by id on first use. Mutators either set
 * hasChanges or pass force to Save, and Save writes only when one of these holds. A cached
 * simulated quarter time is cleared whenever used levels change, so the next read recomputes it
 * from the current parameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class PlayerCar {

    public string carId = "01";

    public bool owned;
    public int currentDecalColorId;
    public int currentColorId;
    /// <summary>
    /// Init fills this with one fresh status per UpgradeType value, so every enum value has an
    /// entry before any loading happens.
    /// </summary>
    public Dictionary<UpgradeType,CarUpgradeStatus> upgradeStatuses;

	/// <summary>
	/// Absolute end time of the whole-car delivery. DeliverySeconds derives the remaining time from
	/// it, and the save stores it only while it is still in the future.
	/// </summary>
	private DateTime deliveryDate;
    /// <summary>
    /// Mutators set this so that a Save call without force still writes; Save clears it after
    /// writing.
    /// </summary>
    public bool hasChanges = false;

    private const char SaveSeparator = ';';
    private const char UpgradeSaveSeparator = ',';

	private const string BasePrefsKey = "PC_";

    public List<string> ownedDecals = new List<string>();

	private string currentDecalId;

    public List<string> ownedPartGroups = new List<string>();

    private string currentPartGroupId;

    public int decalPromptCounter = 1;

    private CarData data;

    public string customPlateText;

    public bool isNew;

    /// <summary>
    /// Written as the first field of the save string; LoadFromString skips that field when reading.
    /// </summary>
    private const int SaveVersion = 1;

    public BestTimePair bestTime = new BestTimePair();
    /// <summary>
    /// Cached result of GetSimdQuarterTime; null means the value must be recomputed.
    /// </summary>
    public int? simdQuarterTime;

    public bool deliveryWasActive;
    public bool reportToAnalytics;

    [System.Serializable]
    public class DeliveryGroup {
        public string id;
        public UpgradeType type;
        public int time;

        public DeliveryGroup(string id, UpgradeType type, int time){
            this.id = id;
            this.type = type;
            this.time = time;
        }

        public DeliveryGroup(){}

        /// <summary>
        /// Builds an id per car and per upgrade type, for example "upgnotif 01 Engine" for the
        /// engine delivery of car 01.
        /// </summary>
        public string GetNotifId(){
            return "upgnotif " + id + " " + type;
        }

        public override string ToString(){
            return string.Format("[DeliveryGroup: id={0}, type={1}, time={2}]", id, type, time);
        }
    }

    public PlayerCar(){
        Init();
    }

    /// <summary>
    /// Init must run first, because LoadUpgradeStatuses only fills entries that already exist in
    /// upgradeStatuses.
    /// </summary>
    public PlayerCar(string savedCarData){
        Init();
        LoadFromString(savedCarData);
    }
    public PlayerCar(string savedCarData, string id){
        Init();
        LoadFromString(savedCarData, id);
    }

    /// <summary>
    /// Returns the whole seconds left until deliveryDate, clamped at zero: 12.7 s left gives 12,
    /// and a date in the past gives 0. Setting it stores an absolute end time, so setting 0 marks
    /// the delivery as finished now.
    /// </summary>
    public int DeliverySeconds {
        get { 
            float seconds = Mathf.Clamp((float) (deliveryDate - DateTime.Now).TotalSeconds, 
                                        0, 
                                        int.MaxValue);
            return Mathf.FloorToInt(seconds);
        }
        set { deliveryDate = DateTimeStore.Now.AddSeconds(value); }
    }
    public bool IsBeingDelivered {
        get { return DeliverySeconds > 0; }
    }

    /// <summary>
    /// Looks up the static car data by carId on first access and caches it; later changes to carId
    /// do not refresh the cache.
    /// </summary>
    public CarData Data {
        get {
            if(data == null){
                data = CarManager.Instance.GetCar(carId);
            }
            return data;
        }
    }

    public void Init() {
        SetupUpgrades();
    }

    private void SetupUpgrades() {
        upgradeStatuses = new Dictionary<UpgradeType, CarUpgradeStatus>();
        foreach(UpgradeType type in Enum.GetValues( typeof (UpgradeType) )){
            upgradeStatuses.Add(type, new CarUpgradeStatus());
        }
    }

    /// <summary>
    /// Adds each upgrade type's contribution at its used level, not its unlocked level, to the base
    /// rating.
    /// </summary>
    public int GetRating(){
        var carData = Data;
        int rating = carData.ratingBase;
        foreach(KeyValuePair<UpgradeType, CarUpgradeStatus> pair in upgradeStatuses){
            rating += carData.GetUpgradeRating(pair.Key, pair.Value.UsedLevel);
        }
        return rating;
    }

    /// <summary>
    /// Same sum as GetRating, except that overrideLevel replaces the used level for one type, which
    /// shows the rating a level would give before it is fitted.
    /// </summary>
    public int GetRating(UpgradeType overrideUpgradeType, int overrideLevel){
        var carData = Data;
        int rating = carData.ratingBase;
        foreach(KeyValuePair<UpgradeType, CarUpgradeStatus> pair in upgradeStatuses){
            if(pair.Key == overrideUpgradeType){
                rating += carData.GetUpgradeRating(pair.Key, overrideLevel);
            }else{
                rating += carData.GetUpgradeRating(pair.Key, pair.Value.UsedLevel);
            }
        }
        return rating;
    }

    /// <summary>
    /// Returns the highest stage the player can reach now: one above the unlocked level, unless
    /// that type's delivery is still running, capped at 5. Unlocked 2 gives 3 when idle and 2 while
    /// delivering; unlocked 5 stays 5.
    /// </summary>
    public int GetMaxAvailableUpgradeStage(UpgradeType upgradeType){
        var status = upgradeStatuses[upgradeType];
        int max = status.UnlockedLevel;
        if(status.DeliverySeconds == 0){
            max = Mathf.Clamp(max+1, 0, 5);
        }
        return max;
    }

    public int GetUsedUpgradeStage(UpgradeType upgradeType){
        return upgradeStatuses[upgradeType].UsedLevel;
    }

    /// <summary>
    /// When withDelivered is false, a level still in delivery is not counted: unlocked 3 with a
    /// running delivery gives 2.
    /// </summary>
    public int GetMaxOwnedStage(UpgradeType upgradeType, bool withDelivered = true){
        if(withDelivered){
            return upgradeStatuses[upgradeType].UnlockedLevel;
        }
        var status = upgradeStatuses[upgradeType];
        int max = status.UnlockedLevel;
        if(status.DeliverySeconds != 0){
            max = Mathf.Clamp(max-1, 0, 5);
        }
        return max;
    }

    /// <summary>
    /// Unlocks newLevel and reads its upgrade entry, so newLevel must be a valid index into that
    /// group's upgrades. If the entry has a delivery and forceNoDelivery is false, only the type's
    /// delivery timer starts and the used level stays as it was. Otherwise the level is fitted at
    /// once and the cached quarter time is cleared. Reaching level 5 reports to the achievement
    /// manager.
    /// </summary>
    public void SetOwnedUpgradeStage(UpgradeType upgradeType, int newLevel, bool forceNoDelivery = false){
        upgradeStatuses[upgradeType].UnlockedLevel = newLevel;

		Upgrade preview = Data.upgradeGroups[upgradeType].upgrades[ newLevel ];
		if (preview.HasDelivery () && !forceNoDelivery) {
			upgradeStatuses[upgradeType].SetDelivery(preview.deliveryDelay);
		} else {
            upgradeStatuses[upgradeType].UsedLevel = newLevel;
            ResetSimdQuarterTime();
		}

        if (newLevel == 5) {
            AchievementManager.Instance.MaxLevelUpgradeBought(upgradeType);
        }
        
        hasChanges = true;
        Save(); 
    }

    /// <summary>
    /// Unlocks and fits the same level on every type, without starting any delivery.
    /// </summary>
    public void SetAllUpgrades(int level)
    {
        foreach (var pair in upgradeStatuses)
        {
            pair.Value.UnlockedLevel = level;
            pair.Value.UsedLevel = level;
        }

        ResetSimdQuarterTime();

        hasChanges = true;
        Save();
    }

    /// <summary>
    /// Changes only the used levels, taking each one from upgradeVals; unlocked levels stay as they
    /// are.
    /// </summary>
    public void SetAllUpgrades(UpgradeVals upgradeVals)
    {
        foreach (var pair in upgradeStatuses)
        {
            pair.Value.UsedLevel = upgradeVals[pair.Key];
        }

        ResetSimdQuarterTime();

        hasChanges = true;
        Save();
    }

    public void SetUsedUpgradeStage(UpgradeType upgradeType, int newLevel){
        upgradeStatuses[upgradeType].UsedLevel = newLevel;
        
        ResetSimdQuarterTime();

        hasChanges = true;
        Save();
    }
    public void SetUsedUpgradeStageToOwned(UpgradeType upgradeType){

        upgradeStatuses[upgradeType].UsedLevel = upgradeStatuses[upgradeType].UnlockedLevel;

        ResetSimdQuarterTime();

        hasChanges = true;
        Save();
    }

    /// <summary>
    /// Starts the whole-car delivery using the car data's delivery time. This method does not call
    /// Save, so the change is written by the next Save.
    /// </summary>
    public void StartDelivery() {
        DeliverySeconds = Data.deliveryTime;
        deliveryWasActive = true;
        hasChanges = true;
    }

    public void SkipDelivery() {
        DeliverySeconds = 0;
        deliveryWasActive = false;
        
        hasChanges = true;
        Save();
    }

    public bool IsUpgradeBeingDelivered(UpgradeType upgradeType, int level){
        return (upgradeStatuses[upgradeType].DeliverySeconds > 0);
    }

    public int UpgradeDeliverySeconds(UpgradeType upgradeType, int level){
        return upgradeStatuses[upgradeType].DeliverySeconds;
    }

    public void SkipUpgradeDelivery(UpgradeType upgradeType){
        upgradeStatuses[upgradeType].DeliverySeconds = 0;

        hasChanges = true;
        Save();
    }

    /// <summary>
    /// Returns true as soon as it finds a type below level 5, not in delivery, whose next-level
    /// price the player can pay in either cash or premium currency. Types are checked in the order
    /// of the car data's groups, and the loop stops at the first match.
    /// </summary>
    public bool CanAffordAnyUpgrade(){
        var carData = Data;
        bool canAfford = false;

        foreach(KeyValuePair<UpgradeType, UpgradeGroup> pair in carData.upgradeGroups){
            var upStatus = upgradeStatuses[pair.Key];
            if(upStatus.UnlockedLevel < 5 && !upStatus.IsBeingDelivered){
                Price price = carData.GetUpgrade(pair.Key, upStatus.UnlockedLevel + 1).price;
                if(PlayerData.CanSpendCurrency(CurrencyType.Cash, price.Cash) || 
                   PlayerData.CanSpendCurrency(CurrencyType.Premium, price.PremiumCurrency)){
                    canAfford = true;
                    break;
                }
            }
        }

        return canAfford;
    }

    /// <summary>
    /// True only when every type's unlocked level is 5; used levels are not checked.
    /// </summary>
    public bool IsUpgradedToMax(){
        bool upgradedToMax = true;
        foreach(KeyValuePair<UpgradeType, CarUpgradeStatus> pair in upgradeStatuses){
            if(pair.Value.UnlockedLevel != 5){
                upgradedToMax = false;
            }
        }
        return upgradedToMax;
    }

    /// <summary>
    /// Builds a snapshot of appearance and fitted levels. isBoosted comes from the player's
    /// remaining mechanic races, not from anything stored on the car.
    /// </summary>
    public CarParams GetParams() {
        CarParams p = new CarParams();
        p.SetColorId( currentColorId );
        p.id = carId;
        p.decalId = currentDecalId;
		p.decalColorId = currentDecalColorId;
        p.upgradeLevels = GetUsedUpgrades();
        p.partGroupId = currentPartGroupId;
        p.isBoosted = PlayerData.MechanicRaces > 0;
        return p;
    }

    /// <summary>
    /// Starts from the car's base stats and adds the statChange of every upgrade from index 0 up to
    /// the used level inclusive, so used level 2 adds entries 0, 1 and 2.
    /// </summary>
    public StatGroup GetCurrentStats(){
        CarData cd = Data;
        StatGroup s = cd.stats;
        foreach(KeyValuePair<UpgradeType, CarUpgradeStatus> pair in upgradeStatuses){

            for(int i = 0; i <= pair.Value.UsedLevel; i++){
                s += cd.upgradeGroups[ pair.Key ].upgrades[ i ].statChange;
            }
        }
        return s;
    }

    public EngineProfile GetCurrentEngineProfile(){
        return this.Data.GetEngineProfile(GetUsedUpgradeStage(UpgradeType.Engine));
    }

    public UpgradeVals GetUsedUpgrades(){
        UpgradeVals ups = new UpgradeVals();
        foreach(KeyValuePair<UpgradeType,CarUpgradeStatus> pair in upgradeStatuses){
            ups[ pair.Key ] = pair.Value.UsedLevel;
        }
        return ups;
    }

    public bool HasAnyNewUpgrades(){
        bool anyNew = false;
        foreach(KeyValuePair<UpgradeType,CarUpgradeStatus> pair in upgradeStatuses){
            if(pair.Value.isNew){
                anyNew = true;
            }
        }
        return anyNew;
    }

    /// <summary>
    /// Returns the last type flagged as new in dictionary iteration order, or null when no type is
    /// flagged.
    /// </summary>
    public UpgradeType? GetNewUpgrade(){
        UpgradeType? newUp = null;
        foreach(KeyValuePair<UpgradeType,CarUpgradeStatus> pair in upgradeStatuses){
            if(pair.Value.isNew){
                newUp = pair.Key;
            }
        }
        return newUp;
    }

    /// <summary>
    /// Fits every upgrade flagged as new at its unlocked level. hasChanges is set only when at
    /// least one was fitted, so Save writes only in that case.
    /// </summary>
    public void FitNewUpgrades(){
        foreach(KeyValuePair<UpgradeType, CarUpgradeStatus> pair in upgradeStatuses){
            if(pair.Value.isNew){
                pair.Value.UsedLevel = pair.Value.UnlockedLevel;
                hasChanges = true;
            }
        }
        
        ResetSimdQuarterTime();
        
        Save();
    }

    /// <summary>
    /// Adds one DeliveryGroup for each type whose delivery is still running; the caller's list is
    /// extended, not cleared.
    /// </summary>
    public void AddPendingDeliveriesTo(List<DeliveryGroup> pendingDeliveries){
        foreach(var pair in upgradeStatuses){
            if(pair.Value.IsBeingDelivered){
                pendingDeliveries.Add( new DeliveryGroup(carId, pair.Key, pair.Value.DeliverySeconds) );
            }
        }
    }

    // Decals
    public string GetCurrentDecalId(){ return currentDecalId; }
    public string[] GetOwnedDecals(){ return ownedDecals.ToArray(); }
    public int GetOwnedDecalCount(){ return ownedDecals.Count; }

    public CarDecalData GetDefaultDecal () {
        return Data.decals[ 0 ];
    }

    /// <summary>
    /// Does nothing, and does not save, when the id is already owned.
    /// </summary>
    public void UnlockDecal(string id){
        if(!ownedDecals.Contains( id )){
            ownedDecals.Add( id );
            Save( true );
        }
    }
    
    /// <summary>
    /// Accepts the id only if it is owned or is the first decal in the car data, which counts as
    /// owned by default. Otherwise the current decal stays unchanged, but the save still runs.
    /// </summary>
    public void SetCurrentDecal(string id){
        if(ownedDecals.Contains( id ) || Data.decals[ 0 ].decalId == id){
            currentDecalId = id;
        }
        Save( true );
    }

    public void SetCurrentDecalToDefault () {
        SetCurrentDecal( Data.decals[ 0 ].decalId );
    }

    public bool IsDecalOwned(string id){
        return ownedDecals.Contains( id ) || Data.decals[ 0 ].decalId == id;
    }

    /// <summary>
    /// The cosmetic setters save with force because they do not set hasChanges.
    /// </summary>
    public void SetColorId(int id){
        currentColorId = id; 
        Save( true );
    }


    public void SetDecalColorId(int id){
        currentDecalColorId = id;
        Save( true );
    }

    public CarColorPreset GetColor () {
        return CarManager.Instance.GetColor( currentColorId );
    }

    public void SetCustomPlateText(string text){
        customPlateText = text;
        Save( true );
    }

    /// <summary>
    /// True when no decal has been unlocked yet and the car data offers more than the default
    /// decal.
    /// </summary>
    public bool NeedsCustomization(){
        return (GetOwnedDecalCount() == 0 && Data.decals.Length > 1);
    }

    public string GetDefaultPartGroupId () {
        return Data.GetDefaultPartGroupId();
    }

    public string GetCurrentPartGroupId () {
        return currentPartGroupId;
    }

    /// <summary>
    /// The default part group counts as owned without being in the list.
    /// </summary>
    public bool IsPartGroupOwned(string id){
        return (ownedPartGroups.Contains(id) || GetDefaultPartGroupId() == id);
    }

    public void UnlockPartGroup(string id){
        ownedPartGroups.Add( id );
        Save(true);
    }

    public void SetCurrentPartGroup(string id){
        currentPartGroupId = id;
        Save(true);
    }

    /// <summary>
    /// Does nothing for cars whose data has no part groups, so the current id stays as it was.
    /// </summary>
    public void SetCurrentPartGroupToDefault(){
        if(Data.HasPartGroups()){
            SetCurrentPartGroup( GetDefaultPartGroupId() );
        }
    }

    /// <summary>
    /// Computes the simulated time from GetParams on first use and caches it; methods that change
    /// used levels clear the cache so the next call recomputes it.
    /// </summary>
    public int GetSimdQuarterTime(){
        if (!simdQuarterTime.HasValue)
        {
            simdQuarterTime = GetParams().GetSimTime(false);
        }

        return simdQuarterTime.GetValueOrDefault();
    }
    
    private void ResetSimdQuarterTime(){
        simdQuarterTime = null;
    }

    /// <summary>
    /// Saves only when the new time replaces the stored best for that distance.
    /// </summary>
    public bool TrySettingBestTime(RaceDistance distance, int time){
        var val = bestTime.TrySetBest(distance, time);
        if(val){
            Save(true);
        }
        return val;
    }

    /// <summary>
    /// If the stored value is null or empty, LoadFromString falls back to a newly owned car with
    /// this id.
    /// </summary>
    public static PlayerCar Load(string id) {
		return new PlayerCar(SaveManager.Instance.GetString(GetPrefsKey(id)), id);
    }

    /// <summary>
    /// Reads fields by position, in the order GetSaveString writes them: 0 version (skipped), 1 car
    /// id, 2 owned bit, 3 colour, 4 upgrade statuses, 5 delivery ticks or 0, 6 decal, 7 owned
    /// decals, 8 decal colour, 9 owned part groups, 10 part group, 11 best times, 12 plate text.
    /// Fewer than 12 fields throws an index exception, and a non-numeric number field throws from
    /// int.Parse.
    /// </summary>
    private void LoadFromString(string savedCarData, string id = "") {
        if (!string.IsNullOrEmpty(savedCarData)) {
            var strings = savedCarData.Split(SaveSeparator);
            
            carId = strings[1];
            owned = strings[2] == "1";
            
			currentColorId = int.Parse( strings[ 3 ] );

            LoadUpgradeStatuses(strings[4]);

			bool hasDelivery = strings[5] != "0";
			// With no stored delivery, the end time is set to now, which reads as 0 seconds left.
			deliveryDate = hasDelivery ? new DateTime(long.Parse(strings[5])) : DateTime.Now;

			// A delivery that was saved as running but has ended since then (its stored end time
			// is now in the past) marks the car as newly arrived and flags it for analytics.
			if(hasDelivery && DeliverySeconds <= 0) {
				isNew = true;
				reportToAnalytics = true;
			}

            currentDecalId = strings[6];
            // An empty field means no items; splitting an empty string would give one empty id.
            ownedDecals = string.IsNullOrEmpty(strings[7]) ? new List<string>() : new List<string>(strings[7].Split(UpgradeSaveSeparator));
            
			currentDecalColorId = int.Parse(strings[8]);

            ownedPartGroups = string.IsNullOrEmpty(strings[9]) ? new List<string>() : new List<string>(strings[9].Split(UpgradeSaveSeparator));

            currentPartGroupId = strings[10]; // partGroupId

			if (!string.IsNullOrEmpty(strings[11])) {
				bestTime = new BestTimePair(strings[11]);
			}

			// Saves made before the plate text was stored end at the best times.
			customPlateText = strings.Length > 12 ? strings[12] : null;
        }
        else if (!string.IsNullOrEmpty(id)) {
			// Nothing is saved for this id, so the car is treated as newly owned, with decal "1"
			// and the default upgrades.
			carId = id;
			owned = true;
			currentDecalId = "1";
		}
    }


    /// <summary>
    /// Reads alternating type and status tokens, for example type 0 then its status, then type 1
    /// then its status. A status token must therefore contain no comma, and types not already
    /// present in upgradeStatuses are skipped.
    /// </summary>
    private void LoadUpgradeStatuses(string saveString) {
        var strings = saveString.Split( UpgradeSaveSeparator );
        for(int i = 0; i < strings.Length; i += 2) {
            var type = (UpgradeType) int.Parse(strings[i]);
            if(upgradeStatuses.ContainsKey(type)){
                upgradeStatuses[type].Load(strings[i + 1]);
            }
        }
    }

    /// <summary>
    /// Writes to the save manager under this car's key; without force, nothing is written unless a
    /// mutator set hasChanges.
    /// </summary>
    public void Save(bool force = false) {
        if(hasChanges || force) {
            SaveManager.Instance.SetString(GetPrefsKey(), GetSaveString());
            hasChanges = false;
        }
    }

    /// <summary>
    /// The field order must match LoadFromString, which reads fields by position.
    /// </summary>
    public string GetSaveString() {
        var builder = new StringBuilder();
        builder.Append(SaveVersion).Append(SaveSeparator);
        builder.Append(carId).Append(SaveSeparator);
        builder.Append(owned.ToBit()).Append(SaveSeparator);
        builder.Append(currentColorId).Append(SaveSeparator);
        AppendUpgradeStatuses(builder);
        builder.Append(SaveSeparator);
        // A running delivery is stored as its end ticks; a finished or absent delivery is stored
        // as 0.
        builder.Append(IsBeingDelivered ? deliveryDate.Ticks : 0).Append(SaveSeparator);
        builder.Append(currentDecalId).Append(SaveSeparator);
        if(ownedDecals.Count > 0){
            for(int i = 0; i < ownedDecals.Count; i++){
                builder.Append(ownedDecals[i]).Append(UpgradeSaveSeparator);
            }
            // Called after the loop, which leaves a comma after every item, so the list ends
            // without a trailing separator.
            builder.RemoveLast();
        }
        builder.Append(SaveSeparator);
        builder.Append(currentDecalColorId).Append(SaveSeparator);
        if(ownedPartGroups.Count > 0){
            for(int i = 0; i < ownedPartGroups.Count; i++){
                builder.Append(ownedPartGroups[i]).Append(UpgradeSaveSeparator);
            }
            builder.RemoveLast();
        }
        builder.Append(SaveSeparator);
        builder.Append(currentPartGroupId).Append(SaveSeparator);
		builder.Append (bestTime.ToSaveString ()).Append(SaveSeparator);
        builder.Append(customPlateText);
        return builder.ToString();
    }
    /// <summary>
    /// Writes each type as its int value followed by the status's own text, all joined by commas.
    /// </summary>
    private void AppendUpgradeStatuses(StringBuilder builder) {
        if(upgradeStatuses.Count > 0) {
            foreach(var pair in upgradeStatuses){
                    builder.Append((int)pair.Key).Append( UpgradeSaveSeparator).AppendExtended( pair.Value).Append(UpgradeSaveSeparator);
            }
            builder.RemoveLast();
        }
    }

    public string GetNotifId(){
        return "carnotif" + carId;
    }

	public string GetPrefsKey() {
		return BasePrefsKey + carId;
	}

	public static string GetPrefsKey(string id) {
		return BasePrefsKey + id;
	}

    public static string GetTag(){
        return "[PlayerCar] ";
    }

    public static string GetTag(string index){
        return "[PlayerCar (" + index + ")] ";
    }
}
