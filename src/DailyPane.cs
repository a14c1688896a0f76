/*
 * Shows the daily race chain as a horizontal list with one item per race, and places the race
 * button and a glow on the day to race next. WillShow builds the list once, scrolls to the last
 * cleared day and refreshes. Refresh pushes each day's state from DailyManager into its item, then
 * RefreshStatus chooses between the cooldown countdown and the race button. While a cooldown runs,
 * the pane schedules its own Refresh for when it ends.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.Localization;
using UnityEngine;

public class DailyPane : Pane
{
    public HorizontalScrollList scrollList;
    private string currentItemId;
    private int currentDay;

    public DailyRaceCooldownDisplay raceCooldownDisplay;
    public RaceButton raceButton;

    private bool listCreated;
    public List<DailyListItem> dailyItems;
    public Transform glow;
    public Transform raceButtonGroup;
    /// <summary>
    /// Set by SetForAnimation so that the next status refresh plays the busted animation once.
    /// </summary>
    bool animateBusted;

    protected override void WillShow()
    {
        base.WillShow();

        CreateList();

        // Before any race ClearedDay is -1, so the list starts at element 0.
        var initialElement = Mathf.Max(DailyManager.Instance.ClearedDay, 0);
        scrollList.ForceCurrentElement(initialElement, true);

        // currentDay is one-based, one past the element index.
        currentDay = initialElement + 1;
        currentItemId = currentDay.ToString();

        Refresh();
    }

    public void SetForAnimation()
    {
        animateBusted = true;
    }

    public void CreateList()
    {
        if (!listCreated)
        {
            DailyManager daily = DailyManager.Instance;
            scrollList.Init();

            scrollList.Clear();
            foreach (var dailyRaceData in daily.races)
            {
                var dailyListItem = DailyListItem.CreateDaily();
                // Race data numbers its days from 1, while states are indexed from 0.
                dailyListItem.SetDaily(dailyRaceData, daily.GetStateForDay(dailyRaceData.day-1));

                dailyListItem.SetAction(ButtonPressed);
                dailyListItem.SetRoller(scrollList);
                dailyItems.Add(dailyListItem);

                scrollList.AddElement(dailyListItem.transform);
            }

            scrollList.RefreshEnd();
            scrollList.MoveBoundsBack();
            scrollList.MoveToEnd();

            scrollList.onElementChange = ElementChanged;

            listCreated = true;
        }
    }

    private void ButtonPressed(ButtonListItem.Type type, string value)
    {
        // Scrolls to the item whose itemId matches the pressed value; that id string is also
        // parsed as the day number.
        scrollList.ForceCurrentElement(t => t.GetComponent<ButtonListItem>().itemId == value, false);

        currentItemId = value;
        currentDay = int.Parse(currentItemId);

        RefreshStatus();
    }

    private void ElementChanged(ButtonListItem.Type type, string value)
    {
        currentItemId = value;
        currentDay = int.Parse(currentItemId);

        RefreshStatus();
    }

    public override void Refresh()
    {
        RefreshItemsCompletion();
        RefreshStatus();
    }

    private void RefreshStatus()
    {
        var cooldownSeconds    = DailyManager.Instance.CooldownSeconds;
        // The next day to race, clamped to the last item; going past the end flags the chain as
        // complete.
        var currentCompletion  = Mathf.Max(DailyManager.Instance.ClearedDay + 1, 0);
        var currentIsCompleted = false;
        if (currentCompletion >= DailyManager.Instance.GetMaxStep())
        {
            currentCompletion  = DailyManager.Instance.GetMaxStep() - 1;
            currentIsCompleted = true;
        }

        if (cooldownSeconds > 0)
        {
            raceCooldownDisplay.SetActive(true);
            raceCooldownDisplay.Set(cooldownSeconds);

            raceButton.SetActive(false);

            // Refreshes again when the cooldown runs out, so that the race button comes back.
            this.Reinvoke(Refresh, cooldownSeconds);
            if (DailyManager.Instance.IsCurrentRaceRepeated())
                raceCooldownDisplay.SetForRepeat();
            else
                raceCooldownDisplay.SetForNext();
        }
        else
        {
            raceCooldownDisplay.SetActive(false);

            raceButton.SetActive(true);
            raceButton.SetEnabled(true);

            this.CancelInvoke(Refresh);
        }

        // If the target day is already Completed, the button moves to the following day. If the
        // previous day holds an ActiveFailed try, it moves back onto that day for a retry:
        // ClearedDay 1 with day 1 ActiveFailed gives 2, then steps back to 1.
        if (currentCompletion > 0 && DailyManager.Instance.GetStateForDay(currentCompletion) == DailyState.Completed)
        {
            if (animateBusted)
            {
                // When the chain is complete, the completed item is currentCompletion itself;
                // otherwise it is the one before it.
                dailyItems[currentCompletion - (currentIsCompleted ? 0 : 1)].SetAnimatedBusted();
                animateBusted = false;
            }
            currentCompletion++;
        }
        else if (currentCompletion > 0 && DailyManager.Instance.GetStateForDay(currentCompletion - 1) == DailyState.ActiveFailed)
        {
            currentCompletion--;
        }
        // The forward step can run past the end, so the index is clamped again.
        if (currentCompletion >= DailyManager.Instance.GetMaxStep())
            currentCompletion = DailyManager.Instance.GetMaxStep() - 1;

        if (!currentIsCompleted)  // Calculate position of the button and glow
        {
            var itemListing = dailyItems[currentCompletion];

            // The button group is reparented into the target item and placed in that item's
            // completion slot, which is then hidden.
            raceButtonGroup.parent = itemListing.transform;
            raceButtonGroup.localPosition = itemListing.completionSlot.transform.localPosition;
            itemListing.completionSlot.SetActive(false);

            // The glow's x is the negated scroll coordinate of that item.
            glow.SetLocalPositionX(-scrollList.GetElementCoord(currentCompletion));
        }
        else
        {
            var itemListing = dailyItems[currentCompletion];

            raceButtonGroup.parent = itemListing.transform;
            Vector3 position = itemListing.completionSlot.transform.localPosition;
            // With the chain complete, the button sits 70 units below the last item's slot, and
            // the slot stays visible.
            position.y -= 70f;
            raceButtonGroup.localPosition = position;

            glow.SetLocalPositionX(-scrollList.GetElementCoord(currentCompletion));
        }
    }

    private void RefreshItemsCompletion()
    {
        var daily = DailyManager.Instance;
        for (int i = 0; i < dailyItems.Count; i++)
        {
            // Item i shows state i; GetStateForDay may finalize failed past days and save.
            dailyItems[i].RefreshCompletion(daily.GetStateForDay(i));
        }
    }

    private void RaceAction()
    {
        // Starts today's race from DailyManager, not the selected item.
        MenuControl.instance.GoRace(DailyManager.Instance.GetCurrentRace());
    }
}
