/*
 * Lists the daily tasks in a scroll list, sorted by importance, and shows the focused task's
 * rewards along with buttons to collect them or go to where the task can progress. WillShow copies
 * the manager's task list, creates one row per task the first time only, refreshes and marks the
 * pane seen. Each Refresh sorts the copy, gives tasks to rows in that order, focuses the top task
 * and schedules itself for just after the daily reset. WillHide cancels that. Focus is tracked by
 * task type, and the reward slots and buttons follow the focused task's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.Localization;
using UnityEngine;

public class DailyTasksPane : Pane
{
    [Serializable]
    public class DailyTaskRewardDisplay
    {
        /// <summary>
        /// One reward slot: its root toggles visibility, and currentPic holds the spawned icon so
        /// it can be replaced.
        /// </summary>
        public GameObject root;
        public TMProFontLabel label;
        public Transform picSlot;
        public GameObject currentPic;
    }

    private DailyTasksManager manager;

    #region Serialized fields
    [SerializeField] private GameObject taskDisplayPrefab = null;
    [SerializeField] private Transform taskDisplayParent = null;
    private DailyTaskDisplay focusedDisplay = null;
    [SerializeField] private DailyTaskRewardDisplay[] rewardDisplays = null;
    [SerializeField] private UnityEngine.GameObject collectButton = null;
    [SerializeField] private UnityEngine.GameObject gotoButton = null;
    [SerializeField] private Color[] taskStatusColors = null;

    private bool itemsCreated;

    [SerializeField] private DailyResetTimerDisplay timerDisplay = null;

    [SerializeField] private VerticalScrollList scrollList = null;
    [SerializeField] private Transform scrollListIndicator = null;
    [SerializeField] private float scrollListIndicatorStart,
                                   scrollListIndicatorEnd;
    #endregion

    private List<DailyTaskDisplay> displays = new List<DailyTaskDisplay>();
    private List<DailyTask> tasks = new List<DailyTask>();
    private DailyTaskType focusedType = DailyTaskType.Invalid;

    [SerializeField] private GameObject fuelPicPrefab = null;

    protected override void WillShow()
    {
        base.WillShow();

        manager = DailyTasksManager.Instance;
        // A copy, so sorting here does not reorder the manager's own list.
        tasks = new List<DailyTask>(manager.Tasks);
        CreateItems();

        Refresh();

        manager.MarkPaneSeen();
    }

    private void CreateItems()
    {
        // Rows are built once per pane instance, so the row count is fixed by the task count at
        // the first show.
        if (itemsCreated)
            return;

        scrollList.Init();

        itemsCreated = true; 

        for (int i = 0; i < tasks.Count; ++i)
        {
            var item = CreationHelper.SpawnLocal<DailyTaskDisplay>(
                taskDisplayPrefab, scrollList.transform);
            item.Setup(this);
            
            scrollList.AddElement(item.transform);
            displays.Add(item);
        }

        scrollList.RefreshEnd();
        scrollList.MoveToStart();
    }

    #region Item events 
    public void TaskItemPressed(DailyTaskType taskType)
    {
        FocusTask(taskType);
    }

    private void FocusTask(DailyTaskType taskType)
    {
        // The previous row loses its highlight before focus moves.
        if (focusedDisplay)
            focusedDisplay.SetFocused(false);

        focusedDisplay = displays.Find(d => d.type == taskType);
        // Falls back to Invalid when no row has the pressed type, which hides the reward info.
        focusedType = focusedDisplay ? focusedDisplay.type : DailyTaskType.Invalid;

        if (focusedDisplay)
            focusedDisplay.SetFocused(true);

        RefreshFocusedItemInfo();
    }
    #endregion

    public override void Refresh()
    {
        // An empty task list leaves the pane unchanged and schedules no refresh.
        if (tasks.Count <= 0)
            return;

        tasks.Sort(DailyTask.DefaultComparer);

        for (int i = 0; i < displays.Count; ++i)
        {
            var currentDisplay = displays[i];
            // After sorting, row i shows task i. This relies on there being as many rows as tasks.
            currentDisplay.SetTask(tasks[i]);
        }

        var firstTask = tasks[0];
        // Focus returns to the top task on every refresh. Because of the comparer, that is a
        // Completed task whenever one exists.
        this.FocusTask(firstTask.type);

        // The extra second lets the manager's own reset run before the list is redrawn.
        int secondsUntilRefresh = manager.SecondsUntilReset + 1;
        this.Reinvoke(Refresh, secondsUntilRefresh);
        timerDisplay.Set(secondsUntilRefresh);
    }

    protected override void WillHide()
    {
        base.WillHide();

        this.CancelInvoke(Refresh);
    }

    private void Update()
    {
        // The indicator moves between the two configured heights as the list scrolls.
        scrollListIndicator.SetLocalPositionY(
            Mathf.Lerp(
                scrollListIndicatorStart,
                scrollListIndicatorEnd,
                scrollList.GetCurrentProgress()));
    }

    private void RefreshFocusedItemInfo()
    {
        var currentTask = tasks.Find(t => t.type == focusedType);
        if (currentTask == null)
        {
            foreach (var rd in rewardDisplays)
                rd.root.SetActive(false);

            collectButton.SetActive(false);
            gotoButton.SetActive(false);
        }
        else
        {
            var adjustedRewards = manager.GetAdjustedRewards(currentTask);
            for (int i = 0; i < rewardDisplays.Length; ++i)
            {
                var rewardDisplay = rewardDisplays[i];
                // Slots beyond the reward count are hidden, and rewards beyond the slot count are
                // not shown.
                bool hasReward = i < adjustedRewards.Length;
                rewardDisplay.root.SetActive(hasReward);

                if (hasReward)
                {
                    var drew = adjustedRewards[i];
                    SetReward(rewardDisplay, drew);
                }
            }

            // The collect button only shows for Completed tasks and the go-to button only for
            // Active ones, so a collected task shows neither.
            collectButton.SetActive(
                currentTask.status == DailyTaskStatus.Completed);
            gotoButton.SetActive(
                currentTask.status == DailyTaskStatus.Active);
        }
    }

    private void SetReward(
        DailyTaskRewardDisplay display, 
        DailyTaskData.Reward reward)
    {
        // The old icon is destroyed first, so icons do not pile up across refreshes.
        if (display.currentPic)
            Destroy(display.currentPic);

        GameObject prefab = null;

        switch (reward.type)
        {
            case DailyTaskReward.Soft:
                {
                    prefab = MenuSprites.GetIAPGameObject("cash_1");
                    display.label.SetLabelText(
                        MenuSprites.Instance.GetCurrencyTextTag(CurrencyType.Cash, 0) + " " + reward.quantity.ToString(FormatHelper.numberFormatter));
                    break;
                }
            case DailyTaskReward.Hard:
                {
                    prefab = MenuSprites.GetIAPGameObject("gold_1");
                    display.label.SetLabelText(
                        MenuSprites.Instance.GetCurrencyTextTag(CurrencyType.Premium, 0) + " "  + reward.quantity.ToString(FormatHelper.numberFormatter));
                    break;
                }
            case DailyTaskReward.Fuel:
                {
                    prefab = fuelPicPrefab;
                    display.label.SetLabelText(reward.quantity.ToString());
                    break;
                }
            case DailyTaskReward.Subparts:
                {
                    // No prefab is set for this type, so the slot shows only the label and no
                    // icon.
                    display.label.SetLabelText("Invalid reward");
                    break;
                }
        }

        if (prefab)
        {
            display.currentPic = CreationHelper.SpawnLocal(
                prefab, display.root.transform, display.picSlot.localPosition);

            // The icon copies the slot's scale as well as its position.
            display.currentPic.transform.localScale = display.picSlot.localScale;
        }
    }

    #region UI Events
    private void CollectAction()
    {
        if (focusedType != DailyTaskType.Invalid)
        {
            manager.CollectReward(this.focusedType);
            // The redraw re-sorts the list, so the collected task moves down and focus returns to
            // the top task.
            Refresh();
        }
    }

    private void GoToAction()
    {
        var task = tasks.Find(t => t.type == focusedType);
        if (task != null)
        {
            switch (task.Data.redir)
            {
                case DailyTaskRedir.Map:
                    {
                        MenuControl.instance.ShowPane(PaneType.Map);
                        break;
                    }
                case DailyTaskRedir.Upgrades:
                    {
                        MenuControl.instance.ShowPane(PaneType.Upgrades);
                        break;
                    }
                case DailyTaskRedir.Customize:
                    {
                        MenuControl.instance.ShowPane(PaneType.Customize);
                        break;
                    }
                case DailyTaskRedir.MainMenu:
                    {
                        // Main-menu tasks go back instead of opening a pane.
                        MenuControl.instance.GoBack();
                        break;
                    }
            }
        }
    }

    private void GoToDailyRewardsAction()
    {
        MenuControl.instance.GoBackTo(PaneType.DailyRewards);
    }
    #endregion
}
