/*
 * Runs a chain of daily races in which the race for today is the one whose index equals the number
 * of whole days since the chain began, and each attempt starts a cooldown. Setup hands over the
 * race list; Load then restores the start date, the per-day states and the cooldown end from one
 * PlayerPrefs string and rebuilds ClearedDay. Refresh reschedules itself just after each midnight.
 * RaceFinished records the outcome, sets the cooldown and saves. A skipped day, or a fully raced
 * chain whose cooldown is over, resets everything to day 0.
 */
using System;
using System.Text;
using UnityEngine;

public class DailyManager : MonoBehaviour
{
    private const string PrefsKey = "Daily";
    private const char SaveSeparator = ';';

    private static DailyManager instance;

    /// <summary>
    /// When the current cooldown ends; it is saved as ticks, or as 0 once it has passed.
    /// </summary>
    private DateTime cooldownEndDate;
    /// <summary>
    /// Midnight of the chain's first day; DaysFromStart counts whole days from it.
    /// </summary>
    private DateTime dailyChainStartDate; // reset when the chain of days complete anew

    /// <summary>
    /// Creates the component on first access; Setup must still run before any member that reads
    /// races or states.
    /// </summary>
    public static DailyManager Instance
    {
        get
        {
            if (instance == null)
                Create();
            return instance;
        }
    }

    public static void Create()
    {
        instance = CreationHelper.SpawnScriptInstance<DailyManager>(PersistentAnchor.Get());
    }

    public DailyRaceData[] races;
    private  DailyState[]  states;

    public int CooldownSeconds
    {
        get
        {
            // Whole seconds left, floored and clamped so that a past end date gives 0, which
            // CanRace treats as ready.
            var secondsLeft = Mathf.Clamp((float)(cooldownEndDate - DateTime.Now).TotalSeconds, 0, int.MaxValue);
            return Mathf.FloorToInt(secondsLeft);
        }

        set
        {
            cooldownEndDate = DateTimeStore.Now.AddSeconds(value);
        }
    }

    private int SecondsUntilDayEnd
    {
        get
        {
            // Next midnight, found by adding a day and subtracting today's time of day: at 22:30
            // this is 5400 seconds away.
            var endDate = (DateTime.Now.AddDays(1)).Subtract(DateTime.Now.TimeOfDay);
            var secondsLeft = Mathf.Clamp((float)(endDate - DateTime.Now).TotalSeconds, 0, int.MaxValue);
            return Mathf.FloorToInt(secondsLeft);
        }
    }

    private int DaysFromStart
    {
        get
        {
            // Truncated to whole days, so 1.9 days after the start is still index 1; a start date
            // in the future gives 0.
            var daysElapsed = (float)(DateTime.Now - dailyChainStartDate).TotalDays;
            return (int)Mathf.Clamp(daysElapsed, 0, int.MaxValue);
        }
    }

    public int ClearedDay    { get; private set; } // the last raced day. Initial value is -1
    /// <summary>
    /// Today's index into both races and states.
    /// </summary>
    public int CurrentRaceIndex { get { return DaysFromStart; } }

    public int SecondsUntilReset
    {
        get
        {
            // Whole days between today and the last raced day, plus the rest of today:
            // DaysFromStart 2, ClearedDay 1 and 3600 seconds to midnight give 90000.
            return
                (DaysFromStart - ClearedDay) * 24 * 3600
                + SecondsUntilDayEnd;
        }
    }

    /// <summary>
    /// Sizes states to the race count, then restores saved progress, so it must come before any
    /// other use.
    /// </summary>
    public void Setup(DailyRaceData[] races)
    {
        this.races = races;
        states = new DailyState[races.Length];
        Load();
    }

    public int GetMaxStep()
    {
        return races.Length;
    }

    public DailyRaceData GetCurrentRace()
    {
        return races[CurrentRaceIndex];
    }

    public DailyRaceData GetNextRace()
    {
        // After the last race it wraps around to the first.
        if (CurrentRaceIndex + 1 == races.Length)
            return races[0];
        return races[CurrentRaceIndex + 1];
    }

    public bool CanRace()
    {
        // Racing stays closed while the first daily group is locked, whatever the cooldown.
        if (RaceManager.Instance.GetDailyRaceGroup(0).isUnlocked == false)
            return false;

        return CooldownSeconds <= 0;
    }

    public void RaceFinished(bool won)
    {
        // A result on day 0 restarts the chain from today and wipes states left over from an
        // earlier chain.
        if (DaysFromStart == 0)
            ResetChain();
        ClearedDay = DaysFromStart;

        // A win closes today until midnight; a loss leaves the day retryable after that race's own
        // cooldown.
        if (won)
        {
            states[DaysFromStart] = DailyState.Completed;
            CooldownSeconds = SecondsUntilDayEnd;
        }
        else
        {
            states[DaysFromStart] = DailyState.ActiveFailed;
            CooldownSeconds = races[DaysFromStart].cooldownSeconds;
        }

        Save();
    }

    public DailyState GetStateForDay(int day)
    {
        // A failed try on any day other than today becomes a final Failed and is persisted, so
        // merely reading a state can write the save.
        if (day != DaysFromStart && states[day] == DailyState.ActiveFailed)
        {
            states[day] = DailyState.Failed;
            Save();
        }
        return states[day];
    }

    public bool IsCurrentRaceRepeated()
    {
        return states[CurrentRaceIndex] == DailyState.ActiveFailed;
    }

    private void Refresh()
    {
        var currentDay = DaysFromStart;

        // Skipping a day (ClearedDay 1 while today is index 3) or finishing every day with the
        // cooldown over restarts the chain. Otherwise today's entry is opened if it is still
        // Inactive.
        if (currentDay > ClearedDay + 1 || currentDay >= GetMaxStep() || (AreAllWon() && CooldownSeconds <= 0))
            Reset();
        else if (currentDay < GetMaxStep() && states[currentDay] == DailyState.Inactive)
        {
            states[currentDay] = DailyState.Active;
            Save();
        }

        // Runs again one second after midnight so that day changes are caught while the app stays
        // open.
        this.Reinvoke(Refresh, SecondsUntilDayEnd + 1);
    }

    private void ResetChain()
    {
        // Neither saves nor clears the cooldown; Reset adds both.
        dailyChainStartDate = DateTimeStore.Now.Subtract(DateTimeStore.Now.TimeOfDay);
        for (int i = 1; i < states.Length; i++)
            states[i] = DailyState.Inactive;
        states[0] = DailyState.Active;
        ClearedDay = -1;
    }

    private void Reset()
    {
        CooldownSeconds = 0;
        ResetChain();
        Save();
    }

    private void RefreshClearedDay()
    {
        // ClearedDay is not saved, so it is rebuilt as the index just before the first Inactive or
        // Active entry: Completed, Failed, Active gives 1.
        ClearedDay = -1;
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i] == DailyState.Inactive || states[i] == DailyState.Active)
            {
                ClearedDay = i - 1;
                break;
            }
        }

        // With no open entry the whole chain has been raced, and a running cooldown marks the last
        // day as the one just raced.
        if (ClearedDay == -1 && CooldownSeconds > 0)
            ClearedDay = GetMaxStep() - 1;
    }

    public bool AreAllWon()
    {
        bool allWon = true;
        for (int i = 0; i < states.Length; i++)
        {
            // Failed days count here too, so this is true once every day has a final result.
            if (states[i] != DailyState.Completed && states[i] != DailyState.Failed)
                allWon = false;
        }
        return allWon;
    }

    #region LOCAL STORAGE
    private void Load()
    {
        string aux = PlayerPrefs.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(aux))
        {
            // DO LOAD
            string[] savArray = aux.Split(SaveSeparator);
            dailyChainStartDate = ParseDate(savArray[0]);
            var stateNumbers = Helper.ParseStringToIntArray(savArray[1]);
            // Bounded by both lengths, so a save made with a different race count still loads.
            for (int i = 0; i < stateNumbers.Length && i < states.Length; i++)
                states[i] = (DailyState)stateNumbers[i];
            cooldownEndDate = ParseDate(savArray[2]);

            RefreshClearedDay();

            // A day missed while the app was closed restarts the chain before Refresh runs.
            if (DaysFromStart > ClearedDay + 1)
                Reset();
        }
        else
        {
            Reset();
        }
        // Refresh also schedules the next check just after midnight.
        Refresh();
    }

    private void Save()
    {
        var builder = new StringBuilder();

        // The start date is always written as raw ticks, while the cooldown goes through
        // DateString.
        builder.Append(dailyChainStartDate.Ticks).Append(SaveSeparator);

        for (int i = 0; i < states.Length; i++)
            builder.Append((int)states[i]);

        builder.Append(SaveSeparator);
        builder.Append(DateString(cooldownEndDate));

        PlayerPrefs.SetString(PrefsKey, builder.ToString());
        PlayerPrefs.Save();
    }

    string DateString(DateTime date)
    {
        // A date that has already passed is stored as 0.
        if (date < DateTime.Now)
            return "0";
        return date.Ticks.ToString();
    }

    DateTime ParseDate(string ticksString)
    {
        if (ticksString != "0")
        {
            var ticks = long.Parse(ticksString);
            return new DateTime(ticks);
        }
        else
        {
            // 0 restores as the current moment, so an expired cooldown loads as already over.
            return DateTime.Now;
        }
    }
    #endregion

    void SetNotifications()
    {

    }

    #region DEBUG
    public void DebugSetDay(int day)
    {
        // Moves the chain start back by day days, marks the earlier days Completed and that day
        // Active, then rebuilds ClearedDay.
        dailyChainStartDate = DateTimeStore.Now.Subtract(DateTimeStore.Now.TimeOfDay).AddDays(-day);
        for (int i = 1; i < states.Length; i++)
            states[i] = DailyState.Inactive;
        for (int i = 0; i < day; i++)
            states[i] = DailyState.Completed;
        states[day] = DailyState.Active;

        RefreshClearedDay();
        Save();
    }
    #endregion

    void OnApplicationPause(bool paused)
    {
        if (Global.PauseEventSuppressed())
            return;

        if (!paused)
        {
            // Timers may not have fired while the app was paused, so the chain is rechecked on
            // resume.
            Refresh();
        }
        else
        {
            SetNotifications();
        }
    }

    void OnApplicationQuit()
    {
        SetNotifications();
    }

    private string GetTag()
    {
        return "[DailyManager] ";
    }
}
