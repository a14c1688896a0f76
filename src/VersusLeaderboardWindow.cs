/*
 * Shows a tiered leaderboard with Global, CurrentWeek and LastWeek views. Show lays out the
 * timeframe buttons and forces a CurrentWeek request. RequestPlayers clears the list, starts a
 * 5-second wait and asks VersusManager for players, tagging the request with its timeframe and
 * tier. PlayersReceived drops answers that come after the wait ended or for another timeframe or
 * tier; otherwise it stores them and refreshes. Refresh reuses pooled row items, lays them out and
 * switches between the loading and loaded groups. Timeouts and failed requests are reported to the
 * parent pane.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VersusLeaderboardWindow : Window
{
    public enum Timeframe
    {
        None,
        Global,
        CurrentWeek,
        LastWeek
    }

    [Serializable]
    public class TimeframeButton
    {
        /// <summary>
        /// Links a button to its view; PlaceTimeframeButtons repositions tf and resizes bg and the
        /// collider.
        /// </summary>
        public VersusLeaderboardWindow.Timeframe timeframe;

        public Transform tf;

        public Transform bg;

        public BoxCollider collider;
    }

    [SerializeField]
    private VersusPane parent;

    [SerializeField]
    private GameObject leaderboardItemPrefab;

    [SerializeField]
    private Transform leaderboardItemParent;

    /// <summary>
    /// Indexed by zero-based place; places past the end of the array get no underlay.
    /// </summary>
    [SerializeField]
    private Sprite[] firstPlaceSprites;

    [SerializeField]
    private TimeframeButton[] timeframeButtons;

    private Timeframe currentTimeframe;

    [SerializeField]
    private GameObject globalTimeframeUnderlay;

    [SerializeField]
    private GameObject currentTimeframeUnderlay;

    [SerializeField]
    private GameObject lastTimeframeUnderlay;

    /// <summary>
    /// Pool of spawned rows that grows as needed and is never shrunk; unused rows are hidden.
    /// </summary>
    private List<VersusLeaderboardItem> leaderboardItems = new List<VersusLeaderboardItem>();

    [SerializeField]
    private GameObject loadingGroup;

    [SerializeField]
    private GameObject loadedGroup;

    /// <summary>
    /// True while the wait coroutine runs; it is cleared when an answer arrives, on timeout, on
    /// Hide or by a new request.
    /// </summary>
    private bool isWaitingForPlayers;

    private List<VersusLeaderboardPlayer> players = new List<VersusLeaderboardPlayer>();

    private int tier = 1;

    /// <summary>
    /// Half the UI width in units before Device.UIRange scaling.
    /// </summary>
    private float camSize = 384f;

    public void Show(int tier)
    {
        this.tier = tier;
        PlaceTimeframeButtons();
        Show();
        SetTimeframe(Timeframe.CurrentWeek, forceRequest: true);
        Refresh();
    }

    private void PlaceTimeframeButtons()
    {
        bool previousWeekLeaderboardEnabled = VersusManager.Instance.previousWeekLeaderboardEnabled;
        List<TimeframeButton> buttons = new List<TimeframeButton>(timeframeButtons);
        // When the previous-week leaderboard is disabled, the LastWeek button is hidden and left
        // out of the layout, so the other buttons share the full width.
        TimeframeButton lastTimeboxButton = buttons.Find((TimeframeButton b) => b.timeframe == Timeframe.LastWeek);
        lastTimeboxButton.tf.gameObject.SetActive(previousWeekLeaderboardEnabled);
        if (!previousWeekLeaderboardEnabled)
        {
            buttons.Remove(lastTimeboxButton);
        }
        // Example: camSize 384 with UIRange 1 gives a width of 768; three buttons are 256 wide
        // each, centred at -256, 0 and 256.
        float totalWidth = camSize * Device.UIRange * 2f;
        float buttonWidth = totalWidth / (float)buttons.Count;
        float halfButtonWidth = buttonWidth / 2f;
        float posX = halfButtonWidth - camSize * Device.UIRange;
        foreach (TimeframeButton item in buttons)
        {
            item.tf.SetLocalPositionX(posX);
            item.bg.SetScaleX(buttonWidth);
            Vector3 size = item.collider.size;
            size.x = buttonWidth;
            item.collider.size = size;
            posX += buttonWidth;
        }
    }

    private VersusLeaderboardItem CreateLeaderboardItem()
    {
        VersusLeaderboardItem item = CreationHelper.SpawnLocal<VersusLeaderboardItem>(leaderboardItemPrefab, leaderboardItemParent, default(Vector3));
        leaderboardItems.Add(item);
        return item;
    }

    public void Refresh()
    {
        RefreshLeaderboardItems();
        PlaceLeaderboardItems();
        globalTimeframeUnderlay.SetActive(currentTimeframe == Timeframe.Global);
        currentTimeframeUnderlay.SetActive(currentTimeframe == Timeframe.CurrentWeek);
        lastTimeframeUnderlay.SetActive(currentTimeframe == Timeframe.LastWeek);
        loadingGroup.SetActive(isWaitingForPlayers);
        loadedGroup.SetActive(!isWaitingForPlayers);
    }

    private void RefreshLeaderboardItems()
    {
        // The pool is grown first, then each row is filled from the matching player, and rows
        // without a player are hidden.
        for (int index = leaderboardItems.Count; index <= players.Count; index++)
        {
            CreateLeaderboardItem();
        }
        for (int i = 0; i < leaderboardItems.Count; i++)
        {
            VersusLeaderboardItem versusLeaderboardItem = leaderboardItems[i];
            if (players.Count > i)
            {
                versusLeaderboardItem.SetActive(true);
                VersusLeaderboardPlayer leaderboardPlayer = players[i];
                // The underlay is chosen by the player's pos, not by the row index.
                versusLeaderboardItem.Set(leaderboardPlayer, GetSpriteForPlace(leaderboardPlayer.pos));
            }
            else
            {
                versusLeaderboardItem.SetActive(false);
            }
        }
    }

    private Sprite GetSpriteForPlace(int place)
    {
        if (place >= 0 && place < firstPlaceSprites.Length)
        {
            return firstPlaceSprites[place];
        }
        return null;
    }

    private void PlaceLeaderboardItems()
    {
        // Falls back to 3 when no data exists for the tier.
        int topCount = 3;
        VersusLeaderboardData leaderboardData = VersusManager.Instance.GetLeaderboardData(tier);
        if (leaderboardData != null)
        {
            topCount = leaderboardData.displayPlayersTopCount;
        }
        float posY = 0f;
        for (int i = 0; i < leaderboardItems.Count; i++)
        {
            VersusLeaderboardItem versusLeaderboardItem = leaderboardItems[i];
            versusLeaderboardItem.transform.SetLocalPositionY(posY);
            posY -= versusLeaderboardItem.height;
            // Adds a half-row gap after the top block: with a height of 60 and topCount 3, rows
            // sit at 0, -60 and -120, and the fourth at -210.
            if (i == topCount - 1)
            {
                posY -= versusLeaderboardItem.height / 2f;
            }
        }
    }

    private void DebugRefresh()
    {
        RequestPlayers();
        Refresh();
    }

    private void RequestPlayers()
    {
        players.Clear();
        if (isWaitingForPlayers)
        {
            StopWaitingForPlayers();
        }
        // Waiting must be flagged before an answer arrives, since PlayersReceived drops answers
        // when not waiting.
        this.StartCoroutine(WaitForPlayers);
        // The captured timeframe and tier let PlayersReceived spot stale answers after the user
        // switches view or tier.
        Timeframe requestedTimeFrame = currentTimeframe;
        int requestedTier = tier;
        switch (requestedTimeFrame)
        {
            // None is served as Global.
            case Timeframe.None:
            case Timeframe.Global:
                VersusManager.Instance.GetGlobalLeaderboardPlayers(tier, delegate (bool success, List<VersusLeaderboardPlayer> p)
                {
                    PlayersReceived(requestedTimeFrame, requestedTier, success, p);
                });
                break;
            case Timeframe.CurrentWeek:
                VersusManager.Instance.GetResettableLeaderboardPlayers(tier, true, delegate (bool success, List<VersusLeaderboardPlayer> p)
                {
                    PlayersReceived(requestedTimeFrame, requestedTier, success, p);
                });
                break;
            case Timeframe.LastWeek:
                VersusManager.Instance.GetResettableLeaderboardPlayers(tier, false, delegate (bool success, List<VersusLeaderboardPlayer> p)
                {
                    PlayersReceived(requestedTimeFrame, requestedTier, success, p);
                });
                break;
        }
    }

    private IEnumerator WaitForPlayers()
    {
        isWaitingForPlayers = true;
        float timeout = 5f;
        // The loop ends when the flag is cleared elsewhere or the 5 seconds of frame time run out;
        // only running out reports a failure.
        while (isWaitingForPlayers && timeout >= 0f)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }
        if (timeout < 0f)
        {
            WaitingForPlayersTimedOut();
        }
        isWaitingForPlayers = false;
    }

    private void WaitingForPlayersTimedOut()
    {
        StopWaitingForPlayers();
        parent.GettingLeaderboardPlayersFailed();
    }

    private void StopWaitingForPlayers()
    {
        this.StopCoroutine(WaitForPlayers);
        isWaitingForPlayers = false;
    }

    private void PlayersReceived(Timeframe timeframe, int requestedTier, bool success, List<VersusLeaderboardPlayer> players)
    {
        // Drops late or stale answers: a timed-out wait, a different selected timeframe, or a tier
        // changed since the request.
        if (!isWaitingForPlayers || timeframe != currentTimeframe || requestedTier != tier)
        {
            return;
        }
        StopWaitingForPlayers();
        if (!success)
        {
            parent.GettingLeaderboardPlayersFailed();
        }
        else
        {
            // The received list replaces the current one.
            this.players = players;
            Refresh();
        }
    }

    private void SetTimeframe(Timeframe timeframe, bool forceRequest = false)
    {
        // Requests again when the view changes, when the list is empty, for example after a
        // failure, or when forced.
        if (timeframe != currentTimeframe || players.Count == 0 || forceRequest)
        {
            currentTimeframe = timeframe;
            RequestPlayers();
            Refresh();
        }
    }

    public override void Hide()
    {
        base.Hide();
        // Stopping the wait on hide makes any later answer get dropped.
        if (isWaitingForPlayers)
        {
            StopWaitingForPlayers();
        }
    }

    private void TimeframeGlobalAction()
    {
        SetTimeframe(Timeframe.Global);
    }

    private void TimeframeCurrentAction()
    {
        SetTimeframe(Timeframe.CurrentWeek);
    }

    private void TimeframeLastAction()
    {
        SetTimeframe(Timeframe.LastWeek);
    }
}
