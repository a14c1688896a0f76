/*
 * Tracks the daily tasks, counts progress from game events, pays out rewards and resets every task
 * once a day, storing its state as JSON through the save manager. Init creates one DailyTask per
 * game-data entry, subscribes to race, car, gear-shift, fuel and app-focus events, then loads the
 * save, which ends by calling Refresh. Refresh resets the tasks if the reset time has passed,
 * recomputes whether any reward is waiting, and schedules itself for just after the next reset.
 * Counting only starts after a tutorial step, and each counted change and each collection is saved
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MIVEFEN.LitJson;
using UnityEngine;

public class DailyTasksManager : MonoSingleton<DailyTasksManager>
{
    #region SaveContainer
    public class SaveContainer
    {
        /// <summary>
        /// Short keys keep the saved JSON small.
        /// </summary>
        [JsonAlias("seen", false)] public bool hasPlayerSeenPane;
        [JsonAlias("ts", false)] public DateTime timeStarted;
        [JsonAlias("t", false)]
        public List<DailyTask.SaveContainer> taskSaves =
            new List<DailyTask.SaveContainer>();
    }
    #endregion

    private const string PrefsKey = "DailyT";

    /// <summary>
    /// The daily reset happens at this offset after midnight of the day the current period started.
    /// </summary>
    private TimeSpan timeToReset = TimeSpan.FromHours(1);

    private DateTime Now { get { return DateTime.UtcNow; } }

    /// <summary>
    /// Start of the current task period. The next reset time is derived from it.
    /// </summary>
    private DateTime timeStarted;

    /// <summary>
    /// Gives lookup by type over the same objects as the tasks list. If two data entries share a
    /// type, the later one wins here.
    /// </summary>
    private Dictionary<DailyTaskType, DailyTask> tasksDict =
        new Dictionary<DailyTaskType, DailyTask>();

    [SerializeField]
    private List<DailyTask> tasks = new List<DailyTask>();
    public List<DailyTask> Tasks { get { return tasks; } }

    /// <summary>
    /// Cached result, updated when a task completes, when a reward is collected and on each
    /// Refresh.
    /// </summary>
    private bool anyRewardsToCollect;

    private bool listeningForEvents;
    private bool isCountingEnabled;
    private bool hasPlayerSeenPane;
    private bool hasPlayerSeenPaneToday;

    public int SecondsUntilReset
    {
        get { return DateTimeUtils.GetSecondsBetweenDates(Now, GetNextDailyResetDate()); }
    }

    private bool IsCountingEnabled()
    {
        // Once the tutorial step is done, the flag stays true and the tutorial is not queried
        // again.
        if (!isCountingEnabled)
            isCountingEnabled = TutorialManager.Instance.StepIsDone(TutorialStep.ZoneRaceStarted);

        return isCountingEnabled;
    }

    public bool IsShowingEnabled()
    {
        return TutorialManager.Instance.StepIsDone(TutorialStep.BossRace);
    }

    protected override void Init()
    {
        base.Init();

        SetParent(PersistentAnchor.Get());

        // The tasks must exist before Load, because saved records are matched to tasks by type.
        CreateTasks();
        ListenForTaskEvents();
        Load();
    }

    private void ListenForTaskEvents()
    {
        // The guard keeps repeated calls from subscribing the handlers twice.
        if (!listeningForEvents)
        {
            RaceManager.RaceCompletedEvent += RaceCompleted;
            CarManager.PlayerCarCustomizedEvent += CarCustomized;
            CarManager.PlayerCarUpgradePurchasedEvent += CarUpgraded;
            RaceControl.PlayerGearShiftedEvent += PlayerShifted;
            PlayerData.FuelUsedEvent += FuelUsed;

            // Refreshing on regained focus applies a reset that came due while the app was in the
            // background.
            AppStateEventDispatcher.WillRegainFocus += Refresh;

            listeningForEvents = true;
        }
    }

    private void CreateTasks()
    {
        tasksDict.Clear();

        var loadedData = GameData.instance.dailyTasks;
        foreach (var taskData in loadedData)
        {
            var newTask = new DailyTask(taskData);
            tasks.Add(newTask);
            tasksDict[taskData.type] = newTask;
        }
    }

    private void IncrementTask(DailyTaskType type, int count)
    {
        if (!IsCountingEnabled())
            return;

        var task = GetTask(type);
        if (task != null)
        {
            var prevStatus = task.status;

            task.IncrementCounter(count);

            // Only the change from Active to Completed counts. Once a task is complete, further
            // increments leave it unchanged.
            if (prevStatus == DailyTaskStatus.Active && task.status == DailyTaskStatus.Completed)
            {
                anyRewardsToCollect = true;

                // Also increment the amount of tasks completed (Super Soldier)!
                if (type != DailyTaskType.TasksCompleted)
                    IncrementTask(DailyTaskType.TasksCompleted, 1);
            }

            // A call with a zero count changes nothing, so the save is skipped.
            if (count != 0)
                Save();
        }
    }

    public DailyTaskData.Reward[] GetAdjustedRewards(DailyTask task)
    {
        // Each reward is scaled for the player's level and unlimited-fuel state through
        // DailyTaskData.GetAdjustedReward.
        return task.Data.rewards.GetFilteredArray(
            r => task.Data.GetAdjustedReward(
                r,
                (int)PlayerData.Level,
                PlayerData.UnlimitedFuel
            )
        );
    }

    public void CollectReward(DailyTaskType type)
    {
        var task = GetTask(type);
        // Only Completed tasks pay out. Active or already collected tasks are ignored, so a reward
        // cannot be collected twice.
        if (task != null && task.status == DailyTaskStatus.Completed)
        {
            var rewards = GetAdjustedRewards(task);
            this.GiveRewardsToPlayer(rewards);

            task.MarkRewardCollected();
            RefreshRewardStatus();

            Save();
        }
    }

    private DailyTask GetTask(DailyTaskType type)
    {
        DailyTask result = null;
        tasksDict.TryGetValue(type, out result);

        return result;
    }

    private DateTime GetNextDailyResetDate()
    {
        // For example, with a one-hour offset, a start at 00:30 resets at 01:00 the same day, and
        // a start at 10:00 resets at 01:00 the next day.
        var reset = timeStarted.Date.Add(timeToReset);
        return timeStarted < reset ? reset : reset.AddDays(1);
    }

    private void GiveRewardsToPlayer(DailyTaskData.Reward[] rewards)
    {
        foreach (var reward in rewards)
        {
            // Reward types other than these three give the player nothing here.
            switch (reward.type)
            {
                case DailyTaskReward.Soft:
                    PlayerData.AddCurrency(CurrencyType.Cash, reward.quantity);
                    break;
                case DailyTaskReward.Hard:
                    PlayerData.AddCurrency(CurrencyType.Premium, reward.quantity);
                    break;
                case DailyTaskReward.Fuel:
                    PlayerData.AddFuel(reward.quantity, true);
                    break;
            }
        }
    }

    public bool AnyRewardsToCollect()
    {
        return anyRewardsToCollect;
    }

    public bool HasSeenToday()
    {
        return hasPlayerSeenPaneToday;
    }

    private void RefreshRewardStatus()
    {
        // True while at least one task is Completed but not yet collected.
        anyRewardsToCollect = tasksDict.Any(
            kvp => kvp.Value.status == DailyTaskStatus.Completed);
    }

    private bool IsResetPending()
    {
        // A reset is pending only once the current time is strictly past the reset time.
        return Now > GetNextDailyResetDate();
    }

    private void ResetTasks()
    {
        foreach (var task in tasks)
            task.Reset();

        // The new period starts now, so the next reset falls at the reset hour after this moment.
        this.timeStarted = Now;
        this.hasPlayerSeenPaneToday = false;

        Save();
    }

    private void Refresh()
    {
        if (IsResetPending())
            ResetTasks();

        RefreshRewardStatus();

        // Schedules the next check one second after the reset, so IsResetPending is true when it
        // runs.
        this.Reinvoke(Refresh, SecondsUntilReset + 1);
    }

    #region Events

    private void RaceCompleted(RaceVariant raceVariant, bool hasWon)
    {
        // Regardless of who won the race.
        IncrementTask(DailyTaskType.AnyRace, 1);

        // Zone races only count when won, while versus races count whatever the result.
        if (raceVariant == RaceVariant.Zone && hasWon)
        {
            IncrementTask(DailyTaskType.QuickRace, 1);
        }
        else if (raceVariant == RaceVariant.Versus)
        {
            IncrementTask(DailyTaskType.VersusRace, 1);
        }
    }

    private void FuelUsed(int count)
    {
        IncrementTask(DailyTaskType.SpendFuel, count);
    }

    private void CarCustomized()
    {
        IncrementTask(DailyTaskType.Customize, 1);
    }

    private void CarUpgraded()
    {
        IncrementTask(DailyTaskType.Upgrade, 1);
    }

    private void PlayerShifted(int gear, Car.ShiftType shiftType)
    {
        if (shiftType == Car.ShiftType.Perfect)
        {
            // A perfect shift into gear 0 counts as a perfect start.
            if (gear == 0)
                IncrementTask(DailyTaskType.PerfectStart, 1);
            else
                IncrementTask(DailyTaskType.PerfectShift, 1);
        }
    }
    #endregion

    public bool ShouldRedirectToPane()
    {
        // Redirects only when the pane may be shown, has never been seen, and a reward is waiting.
        return IsShowingEnabled() && !hasPlayerSeenPane && AnyRewardsToCollect();
    }

    public void MarkPaneSeen()
    {
        // The ever-seen flag is saved once. The seen-today flag is kept only in memory and cleared
        // by ResetTasks.
        if (!hasPlayerSeenPane)
        {
            hasPlayerSeenPane = true;
            Save();
        }

        hasPlayerSeenPaneToday = true;
    }

    #region Save/Load
    private void Save()
    {
        var sc = new SaveContainer();
        sc.timeStarted = this.timeStarted;
        // Each task is stored as a type, status and counter record. The seen-today flag is not
        // saved.
        sc.taskSaves = tasks.GetFilteredList(r => r.GetSave());
        sc.hasPlayerSeenPane = this.hasPlayerSeenPane;

        string saveString = JsonMapper.ToJson(sc);
        SaveManager.Instance.SetString(PrefsKey, saveString);
    }

    public void Load()
    {
        string loadedString = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(loadedString))
        {
            try
            {
                var loadedObject = JsonMapper.ToObject<SaveContainer>(loadedString);
                this.timeStarted = loadedObject.timeStarted;

                foreach (var taskSave in loadedObject.taskSaves)
                {
                    DailyTask loadedTask;
                    // Saved records for types no longer in game data are skipped.
                    if (tasksDict.TryGetValue(taskSave.type, out loadedTask))
                        loadedTask.Load(taskSave);
                }

                this.hasPlayerSeenPane = loadedObject.hasPlayerSeenPane;
            }
            catch (Exception)
            {
                // Something went wrong. Reset daily tasks. 
                this.ResetTasks();
            }
        }
        else
        {
            ResetTasks();
        }

        // Runs in every branch, so a reset that came due while the game was closed is applied
        // right after loading.
        Refresh();
    }
    #endregion

    #region Debug methods

    public void DebugCompleteTask(DailyTaskType type)
    {
        var task = GetTask(type);
        if (task != null)
        {
            // Goes through the normal increment path, so the tasks-completed count and the save
            // also happen. Nothing changes while counting is still disabled.
            IncrementTask(type, task.Data.requiredCounter);
        }
    }

    public void DebugResetTask(DailyTaskType type)
    {
        var task = GetTask(type);
        if (task != null)
        {
            task.Reset();
            Save();
            Refresh();
        }
    }

    public void DrawDebugGUI()
    {
        GUIGrid.Box(10, 9, 2, 1, "Now\n" + Now.ToString() + "\nNext reset\n" + GetNextDailyResetDate().ToString());
    }

    #endregion
}
