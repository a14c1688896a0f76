/*
 * Shows a grid of daily reward items placed between two corner markers, styles the special day and
 * the last day differently, and lets the player claim today's reward. WillShow gets the rewards
 * manager singleton and rebuilds the grid. Refresh then restyles every item, updates the final-day
 * and current-day summary displays, and shows or hides the claim button. While no claim is
 * available, Refresh schedules itself for just after the next claim time, and WillHide cancels
 * that. Claiming plays the item's completion animation, records the claim, suppresses menu input
 * and goes back after 1.5 seconds.
 */
using System.Collections.Generic;
using MIVEFEN.Common;
using UnityEngine;

public class DailyRewardsPane : Pane
{
    #region Serialized fields
    [SerializeField] private Transform rewardItemParent = null;
    [SerializeField] private GameObject rewardItemPrefab = null;
    [SerializeField] private GameObject rewardSpecialItemPrefab = null;
    [SerializeField] private Transform topLeftCorner = null;
    [SerializeField] private Transform bottomRightCorner = null;
    [SerializeField] private DailyRewardDisplay finalDayRewardDisplay = null;
    [SerializeField] private DailyRewardDisplay currentDayRewardDisplay = null;
    [SerializeField] private MenuButton claimButton = null;
    [SerializeField] private Sprite underlaySpecial = null;
    [SerializeField] private Sprite underlayNormal = null;
    [SerializeField] private Sprite underlayLast = null;
    [SerializeField] private DailyResetTimerDisplay nextRewardTimer = null; 
    #endregion

    /// <summary>
    /// Zero-based index, so this is the second item in the list. That item gets the special prefab,
    /// the special underlay and the glow, and it is never dimmed.
    /// </summary>
    private const int SpecialItemDay = 1;

    /// <summary>
    /// Grid size used to place items. Both counts must stay above 1, because the spacing divides by
    /// count minus one.
    /// </summary>
    private int elementsHorizontal = 6;
    private int elementsVertical = 4;
    private DailyRewardsManager manager;
    private List<DailyRewardDisplay> displays = new List<DailyRewardDisplay>();

    protected override void WillShow()
    {
        base.WillShow();

        manager = MonoSingleton<DailyRewardsManager>.Instance;
        SpawnItems();
    }

    private void SpawnItems()
    {
        // WillShow can run more than once, so old items are destroyed first and the displays list
        // starts empty again.
        ClearItems();

        var start = topLeftCorner.localPosition;
        var end = bottomRightCorner.localPosition;
        var localDist = end - start;

        // Spacing puts the first column on topLeftCorner and the last column on bottomRightCorner.
        // For example, corners at x 0 and x 500 with 6 columns give 100 per column.
        var distPerElement = new Vector2(
            localDist.x / (elementsHorizontal - 1),
            localDist.y / (elementsVertical - 1));

        var currentRewards = manager.currentRewards;
        for (int i = 0; i < currentRewards.Length; ++i)
        {
            var spawnPos = start;
            // Items fill the grid row by row. With 6 columns, index 8 lands in column 2 of row 1.
            spawnPos.x += (i % elementsHorizontal) * distPerElement.x;
            spawnPos.y += (i / elementsHorizontal) * distPerElement.y;

            var prefab = i == SpecialItemDay
                ? rewardSpecialItemPrefab
                : rewardItemPrefab;

            var display = CreationHelper.SpawnLocal<DailyRewardDisplay>(
                prefab, rewardItemParent, spawnPos);

            // A display's index in this list equals its reward's index, which RefreshItems and
            // ClaimAction depend on.
            displays.Add(display);
        }

        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();

        Refresh(false);
    }

    private void Refresh(bool forClaim)
    {
        // For a claim, the grid items are left as they are while the completion animation plays.
        // Only the summary displays, the button and the timer update.
        if (!forClaim)
            RefreshItems();

        RefreshNotableItems();

        claimButton.SetActive(manager.CanClaimForToday());

        // Refresh again once the next claim becomes available.
        if (!manager.CanClaimForToday())
            this.Reinvoke(Refresh, manager.SecondsUntilNextClaim + 1);

        nextRewardTimer.Set(manager.SecondsUntilNextClaim + 1);
    }

    protected override void WillHide()
    {
        base.WillHide();

        // Stops the scheduled refresh from firing while the pane is hidden.
        this.CancelInvoke(Refresh);
    }

    #region Refresh

    private void RefreshItems()
    {
        var currentRewards = manager.currentRewards;
        for (int i = 0; i < currentRewards.Length; ++i)
        {
            var rewardObject = currentRewards[i];
            var display = displays[i];

            bool isSpecialDay = i == SpecialItemDay;
            // Today's item only counts as current while it can still be claimed.
            bool isCurrentDay = i == manager.currentDay && manager.CanClaimForToday();
            bool isPastDay = i < manager.currentDay;
            bool isLastDay = i == currentRewards.Length - 1;

            display.Set(rewardObject, isPastDay);

            // The special style takes precedence, so with only two rewards the last item still
            // gets the special underlay.
            if (isSpecialDay)
            {
                display.SetUnderlay(underlaySpecial);
                display.PlayAnimGlow();
            }
            else if (isLastDay)
            {
                display.SetUnderlay(underlayLast);
            }
            else
            {
                display.SetUnderlay(underlayNormal);
            }

            // Future days are dimmed to 0.4 alpha. For example, if currentDay is 3 and today is
            // already claimed, days 0 to 2 are past, day 3 is dimmed, and day 1 stays fully
            // visible as the special day.
            bool isHidden = !isPastDay && !isCurrentDay && !isSpecialDay;

            display.SetAlpha(isHidden ? .4f : 1);
        }
    }

    private void RefreshNotableItems()
    {
        var currentRewards = manager.currentRewards;
        if (currentRewards.Length > 0)
        {
            if (finalDayRewardDisplay)
            {
                finalDayRewardDisplay.Set(
                    currentRewards[currentRewards.Length - 1],
                    !manager.AnyRewardLeft()
                );
            }

            var idxClampMax = currentRewards.Length - 1;
            // Once today is claimed, the summary shows the previous day's reward as done. The
            // clamp keeps the index valid: currentDay 0 with nothing claimable gives -1, which
            // becomes 0, and a day past the end becomes the last index.
            var idxCurrentDay = manager.CanClaimForToday()
                ? manager.currentDay
                : manager.currentDay - 1;

            var index = Mathf.Clamp(idxCurrentDay, 0, idxClampMax);

            currentDayRewardDisplay.Set(
                currentRewards[index],
                !manager.CanClaimForToday()
            );
        }
    }

    #endregion

    private void ClearItems()
    {
        foreach (var display in displays)
            Destroy(display.gameObject);

        displays.Clear();
    }

    #region Actions

    private void ClaimAnimFinished()
    {
        // Undoes the input suppression set in ClaimAction, then leaves the pane.
        MenuControl.InputSuppressed = false;
        MenuControl.instance.GoBack();
    }

    private void ClaimAction()
    {
        ADManager.ShowADOnAnyWhere();
        // The animation targets the item for currentDay as read before ClaimCurrentReward runs.
        displays[manager.currentDay].PlayAnimCompleted();

        manager.ClaimCurrentReward();
        // Passes true so the grid items are not restyled over the running animation.
        Refresh(true);

        // Menu input stays blocked for the 1.5 seconds until ClaimAnimFinished runs.
        MenuControl.InputSuppressed = true;

        this.Invoke(ClaimAnimFinished, 1.5f);
    }

    private void GoToDailyTasksAction()
    {
        MenuControl.instance.GoBackTo(PaneType.DailyTasks);
    }

    #endregion
}
