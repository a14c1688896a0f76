/*
 * Runs the main menu pane. Each time it is about to show, it refreshes the badge marks on the menu
 * buttons, then picks one startup prompt in priority order: a save conflict first, then a free
 * fuel refill, then the starter pack offers. While the pane is enabled, it listens for
 * save-conflict events and polls the social notification icon once per second. A side button bar
 * slides open and closed from a position recorded on the first show. The lock state of the
 * customize button is kept in the PlayerPrefs key "UnlockCustomize".
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using MIVEFEN.LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainPane : Pane
{
    /// <summary>
    /// The bar's transform is moved by ToggleButtonBarAction, and buttonBarItems holds the buttons
    /// that are shown only while the bar is open.
    /// </summary>
    public Transform buttonBar;
    public GameObject buttonBarItems;
    /// <summary>
    /// Captured only once, in the first ShowFinished, so later toggles always offset from the same
    /// resting x.
    /// </summary>
    Vector3 initialBarPos;
    bool buttonBarInitialized;

    public GameObject customizeMark, upgradesMark, dealerMark, dailyMark;

    bool buttonBarVisible;

    public SocialPromotionWindow socialPromotionWindow;

    public StarterPackCountdownDisplay starterPackCountdown;

    public GameObject notifIcon;
    bool isShowingSaveConflict;

    public GameObject LockCustomize, CustomizePin;
    [SerializeField] private GameObject dailyPin;
    /// <summary>
    /// The badge marks are set before any popup logic runs, so they are current even when a prompt
    /// opens over the pane.
    /// </summary>
    protected override void WillShow()
    {
        base.WillShow();

        PlayerCar playerCar = CarManager.Instance.CurrentPlayerCar;
		if (playerCar != null)
        {
            // ClampedUnlockedTier is used as the tier index; the dealer mark also lights when the
            // player owns no car in that tier.
            bool hasPlayerCarInCurrentTier = CarManager.Instance.GetPlayerCarCountForTier(RaceManager.Instance.ClampedUnlockedTier) > 0;
            customizeMark.SetActive(playerCar.NeedsCustomization());
            upgradesMark.SetActive(playerCar.HasAnyNewUpgrades());
            dealerMark.SetActive(CarManager.Instance.AnyNewCars() || !hasPlayerCarInCurrentTier);
		}
		else
		{
            customizeMark.SetActive(false);
            upgradesMark.SetActive(false);
            dealerMark.SetActive(false);
        }

        // The three prompts form one else-if chain, so a single WillShow call opens at most one of
        // them, with a save conflict taking priority.
        if (DistributedPrefs.SaveConflictExists())
        {
            ShowSaveConflictWindow();
        }
        else if (PlayerData.Fuel == 0 && TutorialManager.Instance.IsDone() && !PromotionManager.Instance.FreeFuelRefillUsed)
        {
            PromotionManager.Instance.MarkFreeFuelUsed();
            CharacterPopup char_popup = PopupManager.GetCleanCharPopup();
            // RefillFuel is passed both to Init and to the OK button.
            char_popup.Init(() => { PlayerData.RefillFuel(); });
            char_popup.SetPic("agent");
            char_popup.SetBody("popup_free_refill");
            char_popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, () => { PlayerData.RefillFuel(); }, true, "popup_ok"));

        }
        else if (PlayerData.Fuel != 0 && DailyManager.Instance.CooldownSeconds <= 0)
        {
            bool showed_starter_pack_first = false;

            // When the prompt counter is 0, an active pack is swapped for a new one and announced;
            // otherwise a new pack is requested and its window opens only if one became active.
            if (PromotionManager.Instance.starterPackPromptCounter == 0)
            {
                // Show new day starter pack
                if (PromotionManager.Instance.HasStarterPackActive())
                {
                    PromotionManager.Instance.GetNewStarterPack(false, true);
                    CharacterPopup char_popup = PopupManager.GetCleanCharPopup();
                    char_popup.Init(MenuControl.instance.starterPackWindow.ShowForCurrent);
                    char_popup.SetBody("starter_pack_changed");
                    char_popup.SetPic("seller");
                    char_popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, MenuControl.instance.starterPackWindow.ShowForCurrent, true, "popup_ok"));

                    PromotionManager.Instance.ResetStarterPackCounter();
                    // Set to true so the pending-pack popup below is not stacked on top of this
                    // one.
                    showed_starter_pack_first = true;
                }
                else
                {
                    PromotionManager.Instance.GetNewStarterPack();
                    if (PromotionManager.Instance.HasStarterPackActive())
                    {
                        showed_starter_pack_first = true;
                        MenuControl.instance.starterPackWindow.ShowForCurrent();
                    }
                }
            }

            // Only one starter-pack prompt is shown per pass, because showed_starter_pack_first
            // blocks this block after the counter branch has shown one.
            if (PromotionManager.Instance.HasStarterPackActive() && !showed_starter_pack_first)
            {
                // Show new day starter pack
                if (PromotionManager.Instance.HasNewStarterPackPending())
                {
                    PromotionManager.Instance.MarkNewStarterPackShown();
                    CharacterPopup char_popup = PopupManager.GetCleanCharPopup();
                    char_popup.Init(MenuControl.instance.starterPackWindow.ShowForCurrent);
                    char_popup.SetBody("starter_pack_changed");
                    char_popup.SetPic("seller");
                    char_popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, MenuControl.instance.starterPackWindow.ShowForCurrent, true, "popup_ok"));

                }
                else if (PromotionManager.Instance.SecondsUntilCurrentPackEnd < 0)
                {
                }
            }
        }

        // The countdown visibility follows the pack state after the branches above, which may have
        // just created or replaced a pack.
        if (PromotionManager.Instance.HasStarterPackActive())
        {
            starterPackCountdown.RefreshTime();
            starterPackCountdown.gameObject.SetActive(true);
        }
        else
        {
            starterPackCountdown.gameObject.SetActive(false);
        }

        
        CheckSocialPromoStatus();
        // The daily button appears if either daily rewards or daily tasks are enabled. Its mark
        // lights when there are task rewards to collect or today's tasks have not been viewed.
        dailyPin.SetActive(DailyRewardsManager.Instance.IsEnabled || DailyTasksManager.Instance.IsShowingEnabled());
        dailyMark.SetActive(DailyTasksManager.Instance.AnyRewardsToCollect() || !DailyTasksManager.Instance.HasSeenToday());
    }
    void OnEnable()
    {
        // Starts immediately with a 1 second interval; OnDisable cancels it and also removes the
        // event handler, so a hidden pane neither polls nor reacts to conflicts.
        InvokeRepeating(nameof(UpdateSocialNotifStatus), 0f, 1f);
        DistributedPrefs.SaveConflictEvent += ShowSaveConflictWindow;
    }
    void OnDisable()
    {
        CancelInvoke(nameof(UpdateSocialNotifStatus));
        DistributedPrefs.SaveConflictEvent -= ShowSaveConflictWindow;
    }
    protected override void ShowFinished()
    {
        base.ShowFinished();

        // The bar position is read after the show transition finishes, so the stored resting
        // position is the final one; the bar items start hidden.
        if (!buttonBarInitialized)
        {
            initialBarPos = buttonBar.position;
            buttonBarInitialized = true;
            buttonBarItems.SetActive(false);
        }
    }
	protected override void HideFinished()
	{
		base.HideFinished();
		
		// Collapsing an open bar on hide makes the next show start with the bar closed, which
		// matches the hidden items set in ShowFinished.
		if (buttonBarVisible)
        {
            ToggleButtonBarAction();
        }
    }

    void ShowCurrentStarterPack()
    {
        GameSessionInfo.manuallyEnteredIntoStarter = true;
        MenuControl.instance.starterPackWindow.ShowForCurrent();
    }

    void ShowSaveConflictWindow()
    {
        // Can be reached both from WillShow and from SaveConflictEvent. isShowingSaveConflict
        // stops a second popup from opening while one is already on screen.
        if (DistributedPrefs.SaveConflictExists())
        {
            if (!isShowingSaveConflict)
            {
                // The pending save is parsed as a JSON object so that its level and race count can
                // be shown before the player chooses.
                Dictionary<string, object> pending_dict = JsonMapper.ToObject<Dictionary<string, object>>(DistributedPrefs.pendingSave);
                if (pending_dict != null)
                {
                    // pendingSave is the other device's save store itself, as OverwriteCurrentSave loads it
                    Dictionary<string, object> main = pending_dict;

                    if (main != null)
                    {
                        isShowingSaveConflict = true;

                        int player_level = 1;
                        if (main.ContainsKey("playerlevel"))
                        {
                            // The value is accepted only when it is a string that parses. For
                            // example, "12" gives 12, while a non-string value becomes null and
                            // falls back to 1.
                            player_level = System.Int32.TryParse(main["playerlevel"] as string, out player_level) ? player_level : 1;
                        }

                        int race_count = 0;
                        if (main.ContainsKey("totalraces"))
                        {
                            // If parsing fails, the race count falls back to 1 here, not to the 0
                            // it was initialised with.
                            race_count = System.Int32.TryParse(main["totalraces"] as string, out race_count) ? race_count : 1;
                        }

                        Popup popup = PopupManager.GetCleanPopup();
                        // Init gets the same cleanup as the No button: it clears the flag, drops
                        // the conflict and saves the current prefs.
                        popup.Init(() => { isShowingSaveConflict = false; DistributedPrefs.ClearSaveConflict(); DistributedPrefs.Save(); });
                        popup.HideLabel();
                        popup.SetBodyExplicit("We have detected a stored level " + player_level + " save with " + race_count + " races. Do you want to load this save? Note: your current progress on this device will be overwritten");
                        popup.SetButtons(new PopupButtonParams[]
                            {
                                new PopupButtonParams(PopupButton.Variant.Grey, () => { isShowingSaveConflict = false; DistributedPrefs.ClearSaveConflict(); DistributedPrefs.Save(); }, true, "popup_no"),
                                new PopupButtonParams(PopupButton.Variant.Orange, OverwriteCurrentSave, true, "popup_yes"),
                            });
                    }
                }
            }
        }
    }

    /// <summary>
    /// The pending save is loaded first, and the conflict is cleared before the scene reloads, so
    /// that WillShow in the reloaded scene does not find the conflict and prompt again.
    /// </summary>
    void OverwriteCurrentSave()
    {
        SaveManager.Instance.ForceLoadFromString(DistributedPrefs.pendingSave);
        DistributedPrefs.ClearSaveConflict();
        Global.ForceReload(false);
        PopupManager.ClearAll();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    
    void ToggleSocialPromoWindowAction()
    {
    }

    void ToggleButtonBarAction()
    {
        // Example: with an initial x of 50, opening the bar sets local x to 171 and closing it
        // sets x back to 50.
        buttonBarVisible = !buttonBarVisible;

        buttonBar.SetLocalPositionX(buttonBarVisible ? initialBarPos.x + 121f : initialBarPos.x);
        buttonBarItems.SetActive(buttonBarVisible);
    }

    void SocialRewardsAction()
    {
        MenuControl.instance.ShowPane(PaneType.SocialRewards);
    }
    void OptionsAction()
    {
        MenuControl.instance.ShowOptions();
    }

    void LeaderboardsAction()
    {
        MenuControl.instance.ShowLeaderboards();
    }

    void AchievementsAction()
    {
        MenuControl.instance.ShowAchievements();
    }

    void ProfileAction()
    {
        MenuControl.instance.ShowPane(PaneType.Profile);
    }
    void DailyAction()
    {
        // The rewards pane is shown while today's reward can still be claimed; after that, the
        // button leads to the tasks pane.
        if (DailyRewardsManager.Instance.CanClaimForToday())
        {
            MenuControl.instance.ShowPane(PaneType.DailyRewards);
        }
        else
        {
            MenuControl.instance.ShowPane(PaneType.DailyTasks);
        }
    }
    void DealerAction()
    {
        MenuControl.instance.ShowDealerFromMain();
    }
    void UpgradesAction()
    {
        MenuControl.instance.ShowPane(PaneType.Upgrades);
    }
    void GarageAction()
    {
        MenuControl.instance.ShowPane(PaneType.Garage);
    }
    /// <summary>
    /// Writes 0, so a locked state also persists across launches.
    /// </summary>
    public void LockCustomizePin()
    {
        PlayerPrefs.SetInt("UnlockCustomize", 0);
        LockCustomize.SetActive(true);
        CustomizePin.SetActive(false);
    }
    void UnlockCustomizePin()
    {
        LockCustomize.SetActive(false);
        CustomizePin.SetActive(true);
    }
    void UnlockCustomize()
    {
        ADManager.PayForUnlockCustomized();
    }

    /// <summary>
    /// Persisting 1 lets Start restore the unlocked pin on the next launch.
    /// </summary>
    public void UnlockCustomizeCallBack()
    {
        print("UnlockCustomize");
        PlayerPrefs.SetInt("UnlockCustomize", 1);
        UnlockCustomizePin();
    }
    void CustomizeAction()
    {
        MenuControl.instance.ShowPane(PaneType.Customize);
    }

    void PlayAction()
    {
        {
            MenuControl.instance.ShowPane(PaneType.Map);
            // The map pane is opened before the multiplayer connection popup.
            MultiplayerController.ConnectionStatePopup();
        }
    }

    void CheckSocialPromoStatus()
    {}

    public void UpdateSocialNotifStatus()
    {
        notifIcon.SetActive(SocialMedia.instance.IsNewNotificationCenterNotif());
    }

    public void Start()
    {
        socialPromotionWindow.gameObject.SetActive(false);
        // GetInt returns 0 for a missing key, so a first launch takes the locked path and writes
        // 0.
        if (PlayerPrefs.GetInt("UnlockCustomize") == 1)
        {
            UnlockCustomizePin();
        }
        else
        {
            LockCustomizePin();
        }
    }

    
    
    /// <summary>
    /// Deletes every PlayerPrefs key, including "UnlockCustomize", so Start would then lock
    /// customize again.
    /// </summary>
    public void DeleteAllData()
    {
        PlayerPrefs.DeleteAll();
    }
}
