/*
 * Runs a monthly login calendar in UTC: each month one reward set is picked by rotating through
 * the configured sets, and the player may claim its next reward once per day. Init parents the
 * singleton under the persistent anchor, loads JSON progress from SaveManager and hooks Refresh to
 * focus regain. Refresh swaps in a new set once the monthly reset passes, then reschedules itself
 * for the next claim time. ClaimCurrentReward advances currentDay, stamps the claim time, grants
 * the reward and saves.
 */
using System;
using MIVEFEN.LitJson;
using UnityEngine;

/// Handles daily rewards logic. Also, according to the design doc, it handles monthly reward sets.
public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
	/// <summary>
	/// Replaced by the chosen set's rewards on load and indexed by currentDay.
	/// </summary>
	public DailyReward[] currentRewards = new DailyReward[1];

	public DateTime lastRedeemedDate;
	/// <summary>
	/// Index of the next reward to claim; it equals the reward count once the month is used up.
	/// </summary>
	public int currentDay;

	public DateTime monthlySetStartedDate;
	public string currentSetId;

	/// <summary>
	/// Never set in this class; callers set it so that ShouldRedirectToPane fires only once per
	/// session.
	/// </summary>
	public bool hasRedirectedThisSession;

	// Constants
	const string PrefsKey = "DailyR";

	const int StartYear = 2018;
	const int StartMonth = 2;

	// Configure here when the time-to-reset should happen
	TimeSpan timeToResetDaily = TimeSpan.FromHours(1);
	/// <summary>
	/// Both offsets move their resets one hour past UTC midnight.
	/// </summary>
	TimeSpan timeToResetMonthly = TimeSpan.FromHours(1);

	protected override void Init()
	{
		base.Init();

		SetParent(PersistentAnchor.Get());

		Load();

		AppStateEventDispatcher.WillRegainFocus += Refresh;
	}

    DateTime Now { get { return DateTime.UtcNow; } }

    public int SecondsUntilNextClaim
    {
        get
        {
            var secondsUntilMonthlyReset = DateTimeUtils.GetSecondsBetweenDates(Now, GetNextMonthlyResetDate());
            if (AnyRewardLeft())
            {
                // -1 means a claim is available now. Otherwise the result is the sooner of the
                // daily and monthly resets; with nothing left, only the monthly reset counts.
                return CanClaimForToday() ? -1 : Mathf.Min(DateTimeUtils.GetSecondsBetweenDates(Now, GetNextDailyResetDate()), secondsUntilMonthlyReset);
            }
            return secondsUntilMonthlyReset;
        }
    }

    DailyRewardSet[] ContentSets { get { return GameData.instance.dailyRewardSets; } }

    public bool IsEnabled
    {
        get { return TutorialManager.Instance.StepIsDone(TutorialStep.BossRace); }
    }

    public bool ShouldRedirectToPane()
    {
        return IsEnabled && CanClaimForToday() && !hasRedirectedThisSession;
    }

	/// Call this method to claim/flag the current reward as done. Saves automatically. Will give the rewards to the player.
	public void ClaimCurrentReward()
	{
        if (CanClaimForToday())
        {
            // The reward is read before currentDay advances, and stamping the claim time moves the
            // next daily reset forward.
            var reward = currentRewards[currentDay];
            currentDay++;
            lastRedeemedDate = Now;

            GiveRewardToPlayer(reward);
            Save();
        }
	}

	/// Returns true if enough time passed since the last reward for today and there are rewards left in the month.
	public bool CanClaimForToday()
	{
        var currentTime = Now;
        // True strictly after the reset moment, and only while rewards remain.
        return currentTime > GetNextDailyResetDate() && AnyRewardLeft();
    }

    /// Returns true if there's rewards still unclaimed this month.
    public bool AnyRewardLeft()
    {
        return currentDay < currentRewards.Length;
    }

	bool IsMonthlyResetPending()
	{
		return Now > GetNextMonthlyResetDate();
	}

	void PerformMonthlyReset(bool force = false)
	{
		if (IsMonthlyResetPending() || force)
		{
		    LoadNextRewardSet();
        }
	}

	void LoadCurrentRewards()
	{
        // Without a set id, the empty list leaves nothing to claim.
        if (!string.IsNullOrEmpty(currentSetId))
            currentRewards = ArrayExtensions.Find(ContentSets, s => s.id == currentSetId).dailyRewards;
        else
            currentRewards = new DailyReward[0];
	}

	void LoadNextRewardSet()
	{
		currentSetId = GetSetIdForCurrentMonth();
		currentDay = 0;
		// A new set starts at its first reward, and its start moment anchors the next monthly
		// reset.
		monthlySetStartedDate = Now;

		LoadCurrentRewards();
		Save();
	}

	DateTime GetNextDailyResetDate()
	{
	    // The first reset after the claim: a claim at 15:00 opens the next one at 01:00 the
	    // following day, a claim at 00:30 at 01:00 the same day.
	    var reset = lastRedeemedDate.Date.Add(timeToResetDaily);
	    return lastRedeemedDate < reset ? reset : reset.AddDays(1);
	}

	DateTime GetNextMonthlyResetDate()
	{
		var date = monthlySetStartedDate - monthlySetStartedDate.TimeOfDay;
		date = date.AddMonths(1);
		// A set started on the 20th moves a month ahead, then back to day 1, so it resets on the
		// 1st of the next month at 01:00.
		date = date.AddDays(-date.Day + 1); // get the first day of that month
		return date.Add(timeToResetMonthly);
	}

	string GetSetIdForCurrentMonth()
	{
		var sets = ContentSets;
		if (!sets.IsNullOrEmpty())
		{
			var date = Now;

			// Months since the StartYear and StartMonth constants, never negative, rotate through
			// the sets: with 3 sets, 4 months gives index 1.
			int monthsPassedSinceFirst = Mathf.Max((date.Year - StartYear) * 12 + date.Month - StartMonth, 0);
			int index = monthsPassedSinceFirst % sets.Length;

			return sets[index].id;
		}

		return null;
	}

	void Refresh()
	{
		if (IsMonthlyResetPending()) PerformMonthlyReset();

        // Adds one second so that the check lands just after the claim or reset moment.
        this.Reinvoke(Refresh, SecondsUntilNextClaim + 1);
	}

	void ResetState()
	{
	    LoadNextRewardSet();
	}

	/// Give the reward specified in the param to the player. Saves nothing but a car, which CarManager saves. Saving is handled in a different spot.
	void GiveRewardToPlayer(DailyReward dailyReward)
	{
        switch (dailyReward.type)
        {
            case DailyRewardType.CurrencyCash:
                PlayerData.AddCurrency(CurrencyType.Cash, dailyReward.amount);
                break;
            case DailyRewardType.CurrencyPremium:
                PlayerData.AddCurrency(CurrencyType.Premium, dailyReward.amount);
                break;
            case DailyRewardType.CurrencyVersus:
                PlayerData.AddCurrency(CurrencyType.Versus, dailyReward.amount);
                break;
            case DailyRewardType.Car:
                CarManager.Instance.BuyCar(dailyReward.id, false, 0, true);
                break;
        }
	}

	void Save()
	{
		var toSave = new DailySave();
		toSave.currentDay = currentDay;
		toSave.currentSet = currentSetId;
		toSave.lastRedeemedDate = lastRedeemedDate;
		toSave.monthlySetStartedDate = monthlySetStartedDate;

		SaveManager.Instance.SetString(PrefsKey, JsonMapper.ToJson(toSave));
	}

	public void Load()
	{
		string data = SaveManager.Instance.GetString(PrefsKey);

		if (!string.IsNullOrEmpty(data))
		{
			try
			{
				var loadedData = JsonMapper.ToObject<DailySave>(data);

				currentDay = loadedData.currentDay;
				currentSetId = loadedData.currentSet;

				lastRedeemedDate = loadedData.lastRedeemedDate;
				monthlySetStartedDate = loadedData.monthlySetStartedDate;

				// Rebuilds the reward list for the saved set id; if that set's month has passed,
				// the Refresh below replaces it.
				LoadCurrentRewards();
			}
			catch (Exception)
			{
				// Unreadable save data starts a fresh set for the current month.
				ResetState();
			}
		}
		else
		{
			ResetState();
		}

		Refresh();
	}

	public void DebugResetDailyCooldown()
	{
	    // Moves the last claim back one day, which pulls the next daily reset one day earlier.
	    lastRedeemedDate = lastRedeemedDate.AddDays(-1);
	    Save();
	    Refresh();
	}

	public void DebugResetRewards()
	{
		ResetState();
		Refresh();
	}

	public void DrawDebugGUI()
	{
		GUIGrid.Box(10, 9, 2, 1, "Now\n" + Now.ToString() + "\nClaimed\n" + lastRedeemedDate.ToString() + "\n");
		GUIGrid.Box(8, 9, 2, 1, "Daily reset: \n" + GetNextDailyResetDate() + "\nMonthly reset: \n" + GetNextMonthlyResetDate());
	}

	class DailySave
	{
	    /// <summary>
	    /// Short JSON keys; saved data is matched to these fields by these names, so renaming them
	    /// leaves existing saves unmapped.
	    /// </summary>
	    [JsonAlias("mss")]
	    public DateTime monthlySetStartedDate;

	    [JsonAlias("lrd")]
		public DateTime lastRedeemedDate;

	    [JsonAlias("cd")]
        public int currentDay;

	    [JsonAlias("cs")]
        public string currentSet;
	}
}
