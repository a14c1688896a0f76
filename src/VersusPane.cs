/*
 * Runs the versus menu screen for one car tier. When shown, it makes sure a car is picked,
 * requests opponent replays and, if needed, runs the Facebook-then-PlayFab login chain. Refresh is
 * the hub that events, actions and login results all feed into, redrawing the info bar car, streak
 * and replay list from VersusManager state. Picking a replay opens the bet window, and a finished
 * bet builds race data and starts the race. The bettingFinished flag keeps the resume and
 * connection-loss handlers from cancelling a finished bet, and the fb* flags carry login results
 * between the coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MIVEFEN.Localization;

public class VersusPane : Pane
{
    [SerializeField]
    private GameObject replayGroup;
    [SerializeField]
    private GameObject replaysLoadingGroup;

    [SerializeField]
    private GameObject replayItemPrefab;
    [SerializeField]
    private List<VersusReplayItem> replayItems;
    [SerializeField]
    private HorizontalScrollList replayItemList;

    [SerializeField]
    private GameObject replayListGroup;
    [SerializeField]
    private GameObject noReplayGroup;

    [SerializeField]
    private GameObject noCarOverlay;
    [SerializeField]
    private TMLocalizedLabel noCarLabel;

    [SerializeField]
    private GameObject noNetOverlay;

    /// <summary>
    /// Snapshot of every replay VersusManager found; availableReplays is the subset not in
    /// disabledReplays, and only those items get an active button.
    /// </summary>
    private List<VersusReplay> replays;
    private List<VersusReplay> availableReplays;

    /// <summary>
    /// Chooses which VersusManager car, streak, bet and replay data this pane reads and writes.
    /// </summary>
    public int tier = 1;

    VersusReplay chosenReplay;


    [SerializeField]
    private GameObject mainGroup;
    [SerializeField]
    private VersusBetWindow betChooseGroup;
    [SerializeField]
    private VersusLeaderboardWindow leaderboardGroup;

    [SerializeField]
    private TextMesh versusPointsDisplay;

    [SerializeField]
    private VersusStreakDisplay streakDisplay;

    [SerializeField]
    private Window loadingWindow;
    [SerializeField]
    private Window fbWindow;
    [SerializeField]
    private TMProLocalizedLabel fbConnectLabel;

    /// <summary>
    /// Reset when the bet window opens and set once a bet is confirmed; AppWillResume and
    /// InternetStateChanged cancel betting only while it is false.
    /// </summary>
    bool bettingFinished = false;
    bool fbProperlyLoggedIn = false;
    /// <summary>
    /// True only while a PlayFab Facebook-data update is pending; FbDataUpdateFinished accepts a
    /// result only while it is true, so the first of callback or timeout wins.
    /// </summary>
    bool fbDataUpdating = false;
    bool fbDataUpdatedSuccessfully = false;
    /// <summary>
    /// True between WillShow and WillHide, so a scheduled or event-driven Refresh never writes the
    /// versus car into the info bar while the pane is hidden.
    /// </summary>
    bool canUpdateBarCar = false;

    public override void Init()
    {
        base.Init();
        betChooseGroup.SetActive(false);
        leaderboardGroup.SetActive(false);
        streakDisplay.Init();
        replayItemList.Init();
    }

    protected override void WillShow()
    {
        base.WillShow();

        canUpdateBarCar = true;

        ShowMain();

        // A default car is picked only when the tier has none, so an earlier choice is kept.
        if (!VersusManager.Instance.HasCarForTier(tier))
        {
            SetDefaultCar();
        }

        // Forced so each visit requests a fresh list even if VersusManager still holds replays.
        GetNewReplays(true);
        Refresh();

        // With no Facebook session the connect window is shown; the premium reward amount is
        // appended only while the login reward is unclaimed.
        if (!SocialMedia.instance.IsFbSessionValid())
        {
            fbWindow.Show();

            var loc = LocalizationManager.GetText("connect_vs");
            if (!PlayerData.ReceivedRewardForFacebook)
            {
                loc += MenuSprites.Instance.GetCurrencyTextTag(CurrencyType.Premium) + " " + GameData.instance.facebookLoginReward;
            }
            fbConnectLabel.RefreshExplicit(loc);
        }
        else if (!PlayFabManager.Instance.IsLoggedIn || !IsFBDataConditionSatisfied())
        {
            StartCoroutine(LoginForVersus());
        }
    }

    /// <summary>
    /// Example: Facebook session valid, PlayFab logged in, Facebook data saved, car set and online
    /// means a real search. With no Facebook session but online, dummy replays are requested.
    /// Offline with a car set, neither request is made.
    /// </summary>
    void GetNewReplays(bool force = false)
    {
        if (CanSearchForReplays() && (!VersusManager.Instance.HasReplays() || force))
        {
            VersusManager.Instance.SearchForReplays(tier, NewReplaysReceived);
        }
        else if (GetPlayerCar() == null || Connectivity.IsInternetConnected())
        {
            VersusManager.Instance.GetDummyReplays(tier, NewReplaysReceived);
        }
    }
    bool CanSearchForReplays()
    {
        return SocialMedia.instance.IsFbSessionValid()
            && PlayFabManager.Instance.IsLoggedIn
            && IsFBDataConditionSatisfied()
            && GetPlayerCar() != null
            && Connectivity.IsInternetConnected();
    }

    void NewReplaysReceived()
    {
        Refresh();
    }

    /// <summary>
    /// Prefers the current car when it is in this tier, else the first owned car of the tier; with
    /// none owned nothing is set and RefreshReplays shows the no-car overlay.
    /// </summary>
    void SetDefaultCar()
    {
        var currentPlayerCar = CarManager.Instance.CurrentPlayerCar;
        if (currentPlayerCar != null && currentPlayerCar.Data.tier == tier)
        {
            SetPlayerCar(currentPlayerCar);
        }
        else
        {
            var carsInTier = CarManager.Instance.GetPlayerCarsByTier(tier);
            if (carsInTier.Length > 0)
            {
                SetPlayerCar(carsInTier[0]);
            }
        }
    }

    protected override void WillHide()
    {
        base.WillHide();
        canUpdateBarCar = false;
        Menu.PlayerInfo.InfoBar.instance.ResetCar();
        // Clears found replays so the next visit starts from an empty list.
        VersusManager.Instance.ClearReplays();
    }

    public override void WillDestroy()
    {
        base.WillDestroy();
        VersusManager.Instance.ClearReplays();
    }

    public override void Refresh()
    {
        base.Refresh();
        RefreshCar();
        RefreshVersusPoints();
        RefreshStreak();
        RefreshReplays();

        if (betChooseGroup.IsActive())
        {
            betChooseGroup.Refresh();
        }

        if (leaderboardGroup.IsActive())
            leaderboardGroup.Refresh();

        // Hands Refresh to Reinvoke with the seconds left in the daily streak, so the view updates
        // again when that period ends.
        this.Reinvoke(Refresh, VersusManager.Instance.DailyStreakRemainingSeconds);
    }

    void RefreshCar()
    {
        if (!canUpdateBarCar)
            return;

        var car = GetPlayerCar();
        if (car != null)
        {
            Menu.PlayerInfo.InfoBar.instance.SetPlayerCar(car);
        }
        else
        {
            Menu.PlayerInfo.InfoBar.instance.ResetCar();
        }
    }

    void RefreshVersusPoints()
    {
    }

    void RefreshStreak()
    {
        streakDisplay.RefreshForTier(tier);

        // Example: with five rewards and a pending streak of 2, the display animates toward step 2
        // with 4 as the last index and rewards[2] cash is paid.
        if (VersusManager.Instance.HasPendingStreak(tier))
        {
            var newStreak = VersusManager.Instance.GetPendingStreak(tier);
            var streakData = VersusManager.Instance.GetStreakData(tier);
            streakDisplay.AnimateForNext(tier, newStreak, streakData.rewards.Length - 1);
            PlayerData.AddCurrency(CurrencyType.Cash, streakData.rewards[newStreak]);
            // Must follow the payout: Refresh runs often, and without this mark the same reward
            // would be paid on every call.
            VersusManager.Instance.MarkPendingStreakAsShown(tier);
        }
    }

    void RefreshReplays()
    {
        var hasInternet = Connectivity.IsInternetConnected();
        noNetOverlay.SetActive(!hasInternet);
        // The no-car overlay shows only when online, so it and the no-net overlay never show
        // together.
        noCarOverlay.SetActive(hasInternet && GetPlayerCar() == null);

        if (noCarOverlay.activeSelf)
        {
            // The tier number is passed as the label's format argument.
            noCarLabel.Refresh(noCarLabel.localizationId, tier.ToString());
        }

        var searching = VersusManager.Instance.searchingForReplays;
        replaysLoadingGroup.SetActive(searching);
        replayGroup.SetActive(!searching);

        if (!searching)
        {
            replaysLoadingGroup.SetActive(false);
            replayGroup.SetActive(true);


            // Copied so later changes to VersusManager's list do not alter the items shown until
            // the next refresh.
            replays = new List<VersusReplay>(VersusManager.Instance.foundReplays);

            availableReplays = new List<VersusReplay>(replays);
            availableReplays.RemoveRange(VersusManager.Instance.disabledReplays);

            RefreshReplayItems();

            // Based on all found replays, not available ones, so the list stays visible even when
            // every replay is disabled.
            var hasFoundReplays = replays.Count > 0;
            noReplayGroup.SetActive(!hasFoundReplays);
            replayListGroup.SetActive(hasFoundReplays);

        }
    }

    void RefreshReplayItems()
    {
        // The item pool only grows. Example: 3 items and 5 replays creates 2 more and refits the
        // list; a later refresh with 2 replays hides items 2 to 4.
        if (replays.Count > replayItems.Count)
        {
            // extend items to fit replays
            for (int i = replayItems.Count; i < replays.Count; i++)
            {
                CreateReplayItem();
            }
            replayItemList.FitBoundsToLength();
        }

        for (int i = 0; i < replays.Count; i++)
        {
            var replay = replays[i];
            replayItems[i].Set(replay, availableReplays.Contains(replay));
        }
        for (int i = replays.Count; i < replayItems.Count; i++)
        {
            replayItems[i].SetActive(false);
        }
    }

    VersusReplayItem CreateReplayItem()
    {
        // Each new item gets this pane for press callbacks and the scroll list as its roller.
        var replayItem = CreationHelper.Spawn<VersusReplayItem>(replayItemPrefab, Vector3.zero);
        replayItem.Setup(this, replayItemList);
        replayItemList.AddElement(replayItem.transform);
        replayItems.Add(replayItem);
        return replayItem;
    }

    void ShowMain()
    {
        mainGroup.SetActive(true);
        betChooseGroup.SetActive(false);
        leaderboardGroup.Hide();
    }

    void ShowLeaderboards()
    {
        mainGroup.SetActive(false);
        betChooseGroup.SetActive(false);
        leaderboardGroup.Show(tier);
    }

    void ShowBetChoosing()
    {
        bettingFinished = false;

        var betData = VersusManager.Instance.GetBetData(tier);
        // With no bet data for the tier the pane simply stays on the main view.
        if (betData != null)
        {
            var playerRating = VersusManager.Instance.GetCarParams(tier).Rating;

            mainGroup.SetActive(false);
            betChooseGroup.SetActive(true);

            // The AI bet range is derived from the player's car rating and the chosen replay's
            // rating.
            betChooseGroup.Set(chosenReplay, betData.betRange, betData.GetAIBetRange(playerRating, chosenReplay.replay.rating), betData.buttonDelta, betData.maxBetChangeCount, betData.allowedChange);

            Refresh();
        }
    }




    public void ReplayChosen(VersusReplay replay)
    {
        chosenReplay = replay;
        // Marked used before betting starts, so the replay stays used even if the bet is
        // cancelled.
        VersusManager.Instance.MarkReplayUsed(chosenReplay);
        ShowBetChoosing();
    }


    public void BettingFinished(int finalBetValue)
    {
        bettingFinished = true;
        // Set first so resume or connection loss during the scene change cannot cancel the bet.
        var raceData = VersusManager.Instance.GenerateRaceData(tier, chosenReplay, finalBetValue);
        MenuControl.instance.GoRace(raceData, GetPlayerCar().GetParams());
    }

    public void BettingCancelled()
    {
        ShowMain();
        // A fresh list is forced because the chosen replay was just marked used.
        GetNewReplays(true);
        Refresh();
    }

    public void GettingLeaderboardPlayersFailed()
    {
        ShowMain();
        PopupManager.CreateNoNetPopup(null);
    }

    public override bool CanHide()
    {
        // Hiding is refused while the bet, leaderboard, loading or Facebook window is open;
        // PrepareToHide closes those first.
        return base.CanHide() && !betChooseGroup.IsActive() && !leaderboardGroup.IsActive() && !loadingWindow.IsActive() && !fbWindow.IsActive();
    }

    public override void PrepareToHide()
    {
        base.PrepareToHide();

        if (betChooseGroup.IsActive())
        {
            // The bet window is cancelled rather than hidden so it runs its cancel path.
            betChooseGroup.CancelBetting(VersusBetWindow.BetCancelReason.Other);
        }
        if (leaderboardGroup.IsActive())
            ShowMain();

        if (fbWindow.IsActive())
        {
            fbWindow.SetActive(false);
            MenuControl.instance.GoBack();
        }

    }

    void GoToGarage()
    {
        MenuControl.instance.garagePane.SetAllowedTiers(new int[1] { tier });
        // Lets the garage read and change the versus car for this tier instead of the general
        // current car.
        MenuControl.instance.garagePane.SetCurrentCarOverrides(GetPlayerCar, SetPlayerCar);
        MenuControl.instance.ShowPane(PaneType.Garage, true);
    }

    PlayerCar GetPlayerCar()
    {
        return CarManager.Instance.GetPlayerCar(VersusManager.Instance.GetCarId(tier));
    }

    void SetPlayerCar(PlayerCar playerCar)
    {
        VersusManager.Instance.SetCarId(tier, playerCar.carId);
    }

    IEnumerator LoginForVersus()
    {
        loadingWindow.SetActive(true);

        // Facebook login runs when the session is invalid or the user info is stale; otherwise
        // Facebook counts as done.
        if (!SocialMedia.instance.IsFbSessionValid() || !SocialMedia.instance.isFBUserInfoCurrent)
        {
            yield return StartCoroutine(LoginToFacebook());
        }
        else
        {
            fbProperlyLoggedIn = true;
        }

        // PlayFab login is attempted only after Facebook succeeded.
        if (fbProperlyLoggedIn)
        {
            yield return StartCoroutine(LoginToPlayfab());
        }

        loadingWindow.SetActive(false);

        // Runs whether or not logins succeeded; GetNewReplays then decides between a real search
        // and dummy replays.
        AllLoginsFinished();
    }

    IEnumerator LoginToFacebook()
    { 
        // Hides the connect prompt before the login UI appears.
        fbWindow.SetActive(false);

        if (!SocialMedia.instance.IsFbSessionValid())
        {
            SocialMedia.LoginToFb();

            // Polled once per frame until the login attempt ends, whether it succeeded or not.
            while (SocialMedia.instance.isFbLoggingIn)
                yield return null;
        }
        if (SocialMedia.instance.IsFbSessionValid() && !SocialMedia.instance.isFBUserInfoCurrent)
        {
            // Avoids starting a second user-info refresh if one is already running.
            if (!SocialMedia.instance.isRefreshingFBUserInfo)
                SocialMedia.instance.RefreshFBUserInfo();

            while (SocialMedia.instance.isRefreshingFBUserInfo)
                yield return null;
        }

        if (SocialMedia.instance.isFBUserInfoCurrent)
        {
            fbProperlyLoggedIn = true;
        }
        else
        {
            fbProperlyLoggedIn = false;
        }

        if (!fbProperlyLoggedIn)
        {
            CreateLoginFailurePopup();
        }
    }

    IEnumerator LoginToPlayfab()
    {
        if (!PlayFabManager.Instance.IsLoggedIn)
        {
            // Login is started only if one is not already in progress, then polled per frame.
            if (!PlayFabManager.Instance.IsLoggingIn)
                PlayFabManager.Instance.Login();

            while (PlayFabManager.Instance.IsLoggingIn)
                yield return null;
        }

        if (!PlayFabManager.Instance.IsLoggedIn)
        {
            CreateLoginFailurePopup();
        }
        else
        {
            fbDataUpdating = true;
            // Both callbacks go through FbDataUpdateFinished, which ignores any result arriving
            // after the timeout has already settled it.
            PlayFabManager.Instance.UpdateFacebookData(SocialMedia.instance.fbId, SocialMedia.instance.fbName, () => FbDataUpdateFinished(true), () => FbDataUpdateFinished(false));

            VersusManager.Instance.RefreshPlayerAvatar();

            // Waits only when PlayFab has no saved Facebook data; otherwise
            // IsFBDataConditionSatisfied is already true.
            if (!PlayFabManager.Instance.HasFBDataSaved)
            {
                // Five seconds counted down by frame time; at about 60 fps the loop gives up after
                // roughly 300 frames.
                var timeout = 5f;
                while (fbDataUpdating && timeout >= 0)
                {
                    timeout -= Time.deltaTime;
                    yield return null;
                }
                var timedOut = timeout < 0;
                if (timedOut)
                    FbDataUpdateFinished(false);

                if (!fbDataUpdatedSuccessfully)
                {
                    CreateLoginFailurePopup();
                }
            }
        }
    }

    bool IsFBDataConditionSatisfied()
    {
        // Either this session's update succeeded or PlayFab already holds the data from earlier.
        return fbDataUpdatedSuccessfully || PlayFabManager.Instance.HasFBDataSaved;
    }

    void FbDataUpdateFinished(bool success)
    {
        if (fbDataUpdating)
        {
            fbDataUpdating = false;
            fbDataUpdatedSuccessfully = success;
        }
    }

    void AllLoginsFinished()
    {
        GetNewReplays(true);
        Refresh();
    }

    void CreateLoginFailurePopup()
    {
        // Failed login shows the no-net popup, and closing it leaves the pane.
        PopupManager.CreateNoNetPopup(() =>
        {
            MenuControl.instance.GoBack();
        });
    }

    void OnEnable()
    {
        // Subscribed on enable and removed in OnDisable so a disabled pane receives no events.
        AppStateEventDispatcher.WillResume += AppWillResume;
        Connectivity.networkStateChange += InternetStateChanged;
    }

    void OnDisable()
    {
        AppStateEventDispatcher.WillResume -= AppWillResume;
        Connectivity.networkStateChange -= InternetStateChanged;
    }

    void AppWillResume()    // timing out in betting, if betting was in progress
    {
        if ((betChooseGroup.IsActive() && !bettingFinished))
        {
            betChooseGroup.CancelBetting(VersusBetWindow.BetCancelReason.Timeout);
        }
    }

    void InternetStateChanged(bool enabled)
    {
        if (!enabled)
        {
            // Losing the connection mid-bet cancels the bet; otherwise Refresh shows the no-net
            // overlay.
            if (betChooseGroup.IsActive() && !bettingFinished)
            {
                betChooseGroup.CancelBetting(VersusBetWindow.BetCancelReason.ConnectionLost);
            }
            else
            {
                Refresh();
            }
        }
        else
        {
            // Reconnecting forces a new replay request.
            GetNewReplays(true);
            Refresh();
        }
    }

    void LoginFBAction()
    {
        StartCoroutine(LoginForVersus());
    }

    void ChooseCarAction()
    {
        // With a car the garage opens limited to this tier; without one the dealer opens for the
        // tier.
        if (GetPlayerCar() != null)
            GoToGarage();
        else
        {
            MenuControl.instance.dealerPane.SetForSpecificTier(tier);
            MenuControl.instance.ShowPane(PaneType.CarShop, false);
        }
    }

    void ShowLeaderboardsAction()
    {
        ShowLeaderboards();
    }

    void VersusPointsAddAction()
    {
        // Points change in steps of 10 for this tier.
        VersusManager.Instance.ChangeVersusPoints(tier, 10);
        RefreshVersusPoints();
    }

    void VersusPointsMinusAction()
    {
        VersusManager.Instance.ChangeVersusPoints(tier, -10);
        RefreshVersusPoints();
    }

    void CancelFBLoginAction()
    {
        MenuControl.instance.GoBack();
    }

    void RefreshReplayListAction()
    {
        GetNewReplays(true);
        Refresh();
    }

    void DealerAction()
    {
        MenuControl.instance.dealerPane.SetForSpecificTier(tier);
        MenuControl.instance.ShowPane(PaneType.CarShop, false);
    }

    void UpgradesAction()
    {
        MenuControl.instance.upgradePane.SetForcedCar(GetPlayerCar().carId);
        MenuControl.instance.ShowPane(PaneType.Upgrades, true);

    }

    void MechanicAction()
    {
        MenuControl.instance.mechanicPane.SetMode(MechanicPane.Mode.Race);
        MenuControl.instance.ShowPane(PaneType.Mechanic, true);
    }

    
}
