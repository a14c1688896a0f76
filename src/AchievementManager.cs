/*
 * Tracks achievement progress and stores both the achievement table and the counters behind it
 * through SaveManager, under two separate keys. Create spawns the instance and loads the table, or
 * builds ids "1" to "41" when nothing is saved. It then starts a one-minute timer for achievement
 * "31" if that is still locked, and subscribes to gear-shift events from RaceControl. Game code
 * calls the public event methods, and each one updates counters and calls TryUnlocking on the
 * matching entry. The table is written only when something newly unlocks, while counters are
 * written after each change. Every event method indexes the table by id, so Load must have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	/// <summary>
	/// Separates achievements in the saved table and entries in the counter map. Inside one
	/// achievement '.' is used, so the two levels don't clash.
	/// </summary>
	const char SaveSeparator = ';';
	const string AchievsPrefsKey = "Achievs";
	const string AchievDataPrefsKey = "AchievData";

	static AchievementManager instance;
	/// <summary>
	/// Creates the instance on first access, so the first read of Instance also loads saved data
	/// and hooks events.
	/// </summary>
	public static AchievementManager Instance
	{
		get
		{
			if (instance == null) {
				Create ();
			}
			return instance;
		}
	}

	public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

	public int idealShifts;
	public int idealStarts;
	public int idealShiftStreak;
	public int idealStartStreak;
	public int perfectRaceCount;
	public int racesWonStreak;

	DateTime dayStart;
	bool dayActive;
	public int racesWonInDay;

	public int cashSpentOnCars;
	public int cashSpentOnUpgrades;

	/// <summary>
	/// Minutes from now until the next local midnight. At 22:30, tomorrow's 22:30 minus 22:30 of
	/// time-of-day gives tonight's midnight, which is 90 minutes away.
	/// </summary>
	int MinutesUntilDayEnd
	{
		get {
			DateTime tomorrow = DateTime.Now.AddDays(1);
			DateTime midnight = tomorrow.Subtract(DateTime.Now.TimeOfDay); 
			return (int)(midnight - DateTime.Now).TotalMinutes;
		}
	}

	public static void Create()
	{
		instance = CreationHelper.SpawnScriptInstance<AchievementManager>(PersistentAnchor.Get());
		instance.Load ();

		// The "31" lookup relies on Load having filled the table. The timer first fires after 60
		// seconds and then every 60 seconds.
		if (!instance.achievements ["31"].unlocked) {
			instance.InvokeRepeating ("CountTime", 60, 60);
		}

		instance.ListenForEvents ();
	}

	bool listeningForEvents;
	private void ListenForEvents()
	{
		// The flag keeps repeated calls from subscribing PlayerGearShifted twice, which would
		// count each shift twice.
		if (!listeningForEvents) {
			RaceControl.PlayerGearShiftedEvent += PlayerGearShifted;
			listeningForEvents = true;
		}
	}

	/// <summary>
	/// Builds a fresh table of locked achievements "1" to "41" and saves it. Load uses it when no
	/// achievement string is stored.
	/// </summary>
	private void Setup()
	{
		achievements.Clear ();
		for (int i = 1; i <= 41; i++) {
			
			string id = i.ToString ();
			Achievement achiev = new Achievement ();
			achiev.id = id;
			achievements.Add(id, achiev);
		}
		Save ();
	}
		
	/// <summary>
	/// Runs once a minute and keeps a per-day minute count in PlayerPrefs. The stored day and month
	/// default to today, so the first tick counts, while a tick on a new day restarts the count at
	/// 0. When the count reaches 30 on the same day, "31" unlocks and the repeating call is
	/// cancelled.
	/// </summary>
	private void CountTime()
	{
		int minutesPlayedToday = PlayerPrefs.GetInt ("MinutesPlayedToday", 0);
		minutesPlayedToday += 1;
		int currentDay = DateTime.Now.Day;
		int months = DateTime.Now.Month;
		int savedDay = PlayerPrefs.GetInt ("SavedDay", currentDay);
		int savedMonths = PlayerPrefs.GetInt ("SavedMonth", months);
		if (savedDay != currentDay || savedMonths != months)
		{
			minutesPlayedToday = 0;
		}
		else if (minutesPlayedToday >= 30)
		{
			minutesPlayedToday = 0;
			if (achievements["31"].TryUnlocking ()) {
				SaveAchievs ();
			}
			CancelInvoke ("CountTime");
		}
		PlayerPrefs.SetInt ("SavedDay", currentDay);
		PlayerPrefs.SetInt ("SavedMonth", months);
		PlayerPrefs.SetInt ("MinutesPlayedToday", minutesPlayedToday);
	}

	private void PlayerGearShifted(int gearNum, Car.ShiftType shiftType)
	{
		// Gear 0 stands for the start. A Perfect shift grows the matching total and streak, and
		// any other shift type resets only the matching streak.
		switch (shiftType) 
		{
		case Car.ShiftType.Perfect:
			if (gearNum == 0)
				AddIdealStart ();
			else
				AddIdealShift ();

			break;
		default:
			if (gearNum == 0)
				ResetStartStreak ();
			else
				ResetShiftStreak ();

			break;
		}
	}

	public void HyperionRaceWon()
	{
		if (achievements["33"].TryUnlocking()) {
			SaveAchievs ();
		}
	}

	public void AllMasterRacesWon()
	{
		if (achievements["34"].TryUnlocking()) {
			SaveAchievs ();
		}
	}

	public void AllDailyRacesWon()
	{
		if (achievements["35"].TryUnlocking()) {
			SaveAchievs ();
		}
	}

	public void AllModifiedRacesWon()
	{
		if (achievements["36"].TryUnlocking()) {
			SaveAchievs ();
		}
	}

	/// <summary>
	/// Totals and streaks grow by one, capped at int.MaxValue. For example, the 10th perfect shift
	/// in a row unlocks "1" and the 50th overall unlocks "3".
	/// </summary>
	public void AddIdealShift()
	{
		Increment (ref idealShifts);
		Increment (ref idealShiftStreak);
		bool unlocked = false;
		if (idealShifts >= 50) {
			// TryUnlocking sits left of || so it still runs when unlocked is already true.
			unlocked = achievements ["3"].TryUnlocking () || unlocked;
		}
		if (idealShiftStreak >= 10) {
			unlocked = achievements ["1"].TryUnlocking () || unlocked;
		}
		if (unlocked) {
			SaveAchievs ();
		}
		SaveAchievData ();
	}

	public void ResetShiftStreak()
	{
		idealShiftStreak = 0;
		SaveAchievData ();
	}

	/// <summary>
	/// Same pattern as AddIdealShift: 20 perfect starts unlock "4", and a streak of 3 unlocks "2".
	/// </summary>
	public void AddIdealStart()
	{
		Increment (ref idealStarts);
		Increment (ref idealStartStreak);
		bool unlocked = false;
		if (idealStarts >= 20) {
			unlocked = achievements ["4"].TryUnlocking () || unlocked;
		}
		if (idealStartStreak >= 3) {
			unlocked = achievements ["2"].TryUnlocking () || unlocked;
		}
		if (unlocked) {
			SaveAchievs ();
		}
		SaveAchievData ();
	}

	public void ResetStartStreak()
	{
		idealStartStreak = 0;
		SaveAchievData ();
	}

	/// <summary>
	/// The thresholds 10, 30 and 60 are checked separately, so a count already past all three
	/// unlocks every remaining one in one call.
	/// </summary>
	public void AddPerfectRace()
	{
		Increment (ref perfectRaceCount);
		bool unlocked = false;
		if (perfectRaceCount >= 10) {
			unlocked = achievements ["5"].TryUnlocking () || unlocked;
		}
		if (perfectRaceCount >= 30) {
			unlocked = achievements ["6"].TryUnlocking () || unlocked;
		}
		if (perfectRaceCount >= 60) {
			unlocked = achievements ["7"].TryUnlocking () || unlocked;
		}
		if (unlocked) {
			SaveAchievs ();
		}
		SaveAchievData ();
	}

	/// <summary>
	/// Counts wins in a 24-hour window that opens at the first win, not in a calendar day. The 3rd
	/// win inside the window unlocks "8", and every win from the 10th on tries "9". A win after the
	/// window has passed opens a new window and counts as 1, with no unlock check.
	/// </summary>
	public void AddWonRace()
	{
		racesWonStreak++;

		if (!dayActive) {
			dayStart = DateTime.Now;
			dayActive = true;
		}
		if ((DateTime.Now - dayStart).TotalDays < 1) {
			racesWonInDay++;
			if (racesWonInDay == 3) {
				if (achievements ["8"].TryUnlocking ()) {
					SaveAchievs ();
				}
			}

			if (racesWonInDay >= 10) {
				if (achievements ["9"].TryUnlocking ()) {
					SaveAchievs ();
				}
			}
		}else {
			dayStart = DateTime.Now;
			racesWonInDay = 1;
		}
		SaveAchievData ();
	}

	public void ResetWonRaceStreak()
	{
		racesWonStreak = 0;
		SaveAchievData ();
	}

	/// <summary>
	/// Maps each upgrade type to its max-level achievement. Any other type returns without changes.
	/// </summary>
	public void MaxLevelUpgradeBought(UpgradeType upgradeType)
	{
		string id = string.Empty;
		switch (upgradeType) 
		{
		case UpgradeType.Engine:
			id = "24";
			break;
		case UpgradeType.Turbo:
			id = "27";
			break;
		case UpgradeType.Intake:
			id = "26";
			break;
		case UpgradeType.Nitro:
			id = "25";
			break;
		case UpgradeType.Body:
			id = "28";
			break;
		case UpgradeType.Tires:
			id = "29";
			break;
		case UpgradeType.Gearbox:
			id = "30";
			break;
		default:
			return;
		}

		bool unlocked = achievements [id].TryUnlocking ();
		if (unlocked) {
			SaveAchievs ();
		}
	}

	/// <summary>
	/// Tiers 1 to 5 map to the even ids "14" to "22"; any other tier does nothing.
	/// </summary>
	public void BossBattleCompleted(int tier)
	{
		string id = string.Empty;
		switch (tier) 
		{
		case 1:
			id = "14";
			break;
		case 2:
			id = "16";
			break;
		case 3:
			id = "18";
			break;
		case 4:
			id = "20";
			break;
		case 5:
			id = "22";
			break;
		default:
			return;
		}

		bool unlocked = achievements [id].TryUnlocking ();
		if (unlocked) {
			SaveAchievs ();
		}
	}

	/// <summary>
	/// Tiers 1 to 5 map to the odd ids "15" to "23"; any other tier does nothing.
	/// </summary>
	public void AllRacesCompleted(int tier)
	{
		string id = string.Empty;
		switch (tier) 
		{
		case 1:
			id = "15";
			break;
		case 2:
			id = "17";
			break;
		case 3:
			id = "19";
			break;
		case 4:
			id = "21";
			break;
		case 5:
			id = "23";
			break;
		default:
			return;
		}

		bool unlocked = achievements [id].TryUnlocking ();
		if (unlocked) {
			SaveAchievs ();
		}
	}

	/// <summary>
	/// Tiers 1 to 5 map to ids "37" to "41"; any other tier does nothing.
	/// </summary>
	public void InfluenceRaceCompleted(int tier)
	{
		string id = string.Empty;
		switch (tier) 
		{
		case 1:
			id = "37";
			break;
		case 2:
			id = "38";
			break;
		case 3:
			id = "39";
			break;
		case 4:
			id = "40";
			break;
		case 5:
			id = "41";
			break;
		default:
			return;
		}

		bool unlocked = achievements [id].TryUnlocking ();
		if (unlocked) {
			SaveAchievs ();
		}
	}

	/// <summary>
	/// The total is saved before the check, and unlocking "13" needs strictly more than 500,000
	/// spent.
	/// </summary>
	public void UpgradeCashSpent(int cash)
	{
		Add (ref cashSpentOnUpgrades, cash);
		SaveAchievData ();
		if (cashSpentOnUpgrades > 500000) {
			if (achievements ["13"].TryUnlocking ()) {
				SaveAchievs ();
			}
		}
	}

	public void CarCashSpent(int cash)
	{
		Add (ref cashSpentOnCars, cash);
		SaveAchievData ();
		if (cashSpentOnCars > 1000000) {
			if (achievements ["12"].TryUnlocking ()) {
				SaveAchievs ();
			}
		}
	}

	/// <summary>
	/// Unlike the spending methods, this takes the total from the caller and keeps no counter of
	/// its own.
	/// </summary>
	public void CashEarned(long totalCash)
	{
		if (totalCash >= 1000000) {
			if (achievements ["32"].TryUnlocking ()) {
				SaveAchievs ();
			}
		}
	}

	/// <summary>
	/// Maps manufacturer ids "1" to "10" to achievement ids. Unknown ids return without changes.
	/// </summary>
	public void WonRaceByManufacturerCar(string manuId)
	{
		string id = string.Empty;
		switch (manuId) 
		{
		case "1":
			id = "36";
			break;
		case "2":
			id = "35";
			break;
		case "3":
			id = "38";
			break;
		case "4":
			id = "37";
			break;
		case "5":
			id = "34";
			break;
		case "6":
			id = "32";
			break;
		case "7":
			id = "33";
			break;
		case "8":
			id = "39";
			break;
		case "9":
			id = "40";
			break;
		case "10":
			id = "41";
			break;
		default:
			return;
		}

		bool unlocked = achievements [id].TryUnlocking ();
		if (unlocked) {
			SaveAchievs ();
		}
	}

	public void CarBought()
	{
		// Unlocks "10" as soon as any tier from 1 to 5 has every car owned, stopping at the first
		// such tier.
		for (int i = 1; i <= 5; i++) {
			int count = CarManager.Instance.GetPlayerCarCountForTier (i);
			int allCount = CarManager.Instance.GetCarCountForTier (i, false);
			if (count == allCount) {
				if (achievements ["10"].TryUnlocking ()) {
					SaveAchievs ();
				}
				break;
			}
		}

		// Returns at the first tier with no owned car, so "11" unlocks only when all five tiers
		// hold at least one car.
		for (int i = 1; i <= 5; i++) {
			int count = CarManager.Instance.GetPlayerCarCountForTier (i);
			if (count == 0) {
				return;
			}
		}
		if (achievements ["11"].TryUnlocking ()) {
			SaveAchievs ();
		}
	}

	public void Save()
	{
		SaveAchievs ();
		SaveAchievData ();
	}

	private void SaveAchievs()
	{
		// Each achievement is written in its '.'-joined form and followed by ';', the last one
		// included, before RemoveLast runs. For example: "1.1.0;2.0.0;".
		StringBuilder achievSave = new StringBuilder ();
		foreach (KeyValuePair<string, Achievement> pair in achievements) {
			achievSave.AppendExtended (pair.Value).Append (SaveSeparator);
		}
		achievSave.RemoveLast ();

		SaveManager.Instance.SetString (AchievsPrefsKey, achievSave.ToString ());
	}

	private void SaveAchievData()
	{
		// Note the key "idealStartsStreak", which differs from the field name; Load must read the
		// same key. dayStart is stored as ticks so Load can rebuild the exact DateTime.
		var saveMap = new Dictionary<string, string> ()
		{
			{ "idealShifts", idealShifts.ToString() },
			{ "idealStarts", idealStarts.ToString() },
			{ "idealShiftStreak", idealShiftStreak.ToString() },
			{ "idealStartsStreak", idealStartStreak.ToString() },
			{ "perfectRaces", perfectRaceCount.ToString() },
			{ "racesWonStreak", racesWonStreak.ToString() },
			{ "racesWonInDay", racesWonInDay.ToString() },
			{ "cashSpentOnCars", cashSpentOnCars.ToString() },
			{ "cashSpentOnUpgrades", cashSpentOnUpgrades.ToString() },
			{ "dayActive", dayActive.ToBitString() },
			{ "dayStart", dayStart.Ticks.ToString() },
		};

		string dataSave = Helper.DictionaryToString (saveMap, SaveSeparator);
		SaveManager.Instance.SetString (AchievDataPrefsKey, dataSave);
	}

	/// <summary>
	/// A stored achievement string replaces the table with exactly the entries it holds. Without
	/// one, Setup builds and saves the default table.
	/// </summary>
	public void Load()
	{
		string achievSave = SaveManager.Instance.GetString (AchievsPrefsKey);
		if (!string.IsNullOrEmpty (achievSave)) {
			achievements.Clear ();
			string[] split = achievSave.Split (SaveSeparator);
			for (int i = 0; i < split.Length; i++) {
				Achievement achiev = new Achievement (split [i]);
				achievements.Add (achiev.id, achiev);
			}
		} else {
			Setup ();
		}

		string dataSave = SaveManager.Instance.GetString (AchievDataPrefsKey);

		// Every key written by SaveAchievData must be present, since each is read with the
		// indexer, which throws on a missing key, and int.Parse.
		if (!string.IsNullOrEmpty (dataSave)) {
			var saveMap = Helper.ParseStringToDictionary (dataSave, SaveSeparator);
			idealShifts = int.Parse (saveMap ["idealShifts"]);
			idealStarts = int.Parse (saveMap ["idealStarts"]);
			idealShiftStreak = int.Parse (saveMap ["idealShiftStreak"]);
			idealStartStreak = int.Parse (saveMap ["idealStartsStreak"]);
			perfectRaceCount = int.Parse (saveMap ["perfectRaces"]);
			racesWonStreak = int.Parse (saveMap ["racesWonStreak"]);
			racesWonInDay = int.Parse (saveMap ["racesWonInDay"]);
			cashSpentOnCars = int.Parse (saveMap ["cashSpentOnCars"]);
			cashSpentOnUpgrades = int.Parse (saveMap ["cashSpentOnUpgrades"]);
			dayActive = saveMap ["dayActive"] == "1";
			dayStart = new DateTime (long.Parse (saveMap ["dayStart"]));
		}
	}

	/// <summary>
	/// Stops at the maximum instead of wrapping to a negative number.
	/// </summary>
	private void Increment(ref int val)
	{
		if (val != int.MaxValue) {
			val++;
		}
	}

	private void Increment(ref long val)
	{
		if (val != long.MaxValue) {
			val++;
		}
	}

	/// <summary>
	/// A sum that wraps past int.MaxValue turns negative, so it is pinned at int.MaxValue. For
	/// example, int.MaxValue - 5 plus 10 wraps and then becomes int.MaxValue.
	/// </summary>
	private void Add(ref int val, int addVal)
	{
		val += addVal;
		if (val < 0) {
			val = int.MaxValue;
		}
	}

	private static string GetTag()
	{
		return "[AchievManager] ";
	}
}
