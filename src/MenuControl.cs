/*
 * Runs the menu scene. It keeps a stack of panes whose top is the one on screen, maps pane types
 * to pane objects, and turns finished races into rewards, statistics and the panes to show next.
 * Showing a pane or going back changes the stack and starts hiding the old pane. The pane then
 * reports back through PaneWillHide, PaneHidden and PaneShown, and PaneHidden shows the new top.
 * Input is gated by two static flags: one covers pane transitions and race loading, the other the
 * loader. GoRace checks fuel, car validity and difficulty, may ask the player through popups, then
 * spends resources and loads the race.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections.Generic;

using Menu.PlayerInfo;

public class MenuControl : MonoBehaviour, IEscapeBackable {
	public static MenuControl instance;

	/// <summary>
	/// Static, so it becomes false after the first menu load and only that first entry can redirect
	/// to daily rewards in Start.
	/// </summary>
	private static bool isFirstMenuEntry = true;

	/// <summary>
	/// Start pushes mainPane at the bottom; the top entry is the pane on screen.
	/// </summary>
	private PseudoStack<Pane> paneStack = new PseudoStack<Pane>();
	private Pane currentPane;

	public MainPane mainPane;
	public DealerPane dealerPane;
	public Pane optionsPane;
	public Pane profilePane;
	public GaragePane garagePane;
	public MapPane mapPane;
	public MechanicPane mechanicPane;
	public ShopPane shopPane;
	public UpgradePane upgradePane;
	public CustomizeCarPane carPane;
	public ResultsPane resultsPane;
	public DailyPane dailyPane;
	public BossCarPane bossCarPane;
	public SocialRewardsPane socialRewardsPane;
	public VersusPane versusPane;
	public DailyRewardsPane dailyRewardsPane;
	public DailyTasksPane dailyTasksPane;

	public Dictionary<PaneType, Pane> panes;

	public DeliveryWindow deliveryWindow;
	public InitialNameWindow initialNameWindow;
	public QuickUpgradesWindow quickUpgradesWindow;
	public RankingWindow rankingWindow;
	public RankingWindow rankingWindowMultiplayer;
	public StarterPackWindow starterPackWindow;
	public CreditsWindow creditsWindow;
	public RaterWindow raterWindow;
	public PopupLevel levelPopup;

	public CarShowcase mainShowcase;
	public CarShowcase specialShowcase;

	public GameObject quitConfirmPopup;

	/// <summary>
	/// Each popup is offered once per scene load; the impossible-race flag is also reset whenever a
	/// different race is requested.
	/// </summary>
	private bool askedAboutLastFuelDaily;
	private bool askedAboutImpossibleRace;

	private RaceData currentRaceData;
	private RaceData lastRaceData;

	private RaceRequirementResolver raceReqResolver = new RaceRequirementResolver();


	/// <summary>
	/// When set, the next ShowPane or GoBackTo goes to this pane instead and then clears it.
	/// </summary>
	public PaneType? forceNextPane;


	public Camera mainCam;


	static public event Action<PaneType> PaneLoadedEvent;
    /// <summary>
    /// Input counts as enabled only when both flags are false.
    /// </summary>
    static public bool InputEnabled {
		get { return !InputSuppressed && !InputSuppressedByLoader; }
	}
    static public bool InputSuppressed { get; set; }
    static public bool InputSuppressedByLoader { get; set; }

	private void Awake() {
		instance = this;
		Global.Init();
		InputSuppressed = false;
		// Input stays blocked until the loader lifts this, or until 0.25 s after Start when no
		// Loader exists.
		InputSuppressedByLoader = true;
		panes = new Dictionary<PaneType, Pane>() {
			{ PaneType.Main, mainPane },
			{ PaneType.CarShop, dealerPane },
			{ PaneType.Options, optionsPane },
			{ PaneType.Profile, profilePane },
			{ PaneType.Garage, garagePane },
			{ PaneType.Map, mapPane },
			{ PaneType.Mechanic, mechanicPane },
			{ PaneType.Shop, shopPane },
			{ PaneType.Upgrades, upgradePane },
			{ PaneType.Customize, carPane },
			{ PaneType.Results, resultsPane },
			{ PaneType.Daily, dailyPane },
			{ PaneType.BossCar, bossCarPane },
			{ PaneType.SocialRewards, socialRewardsPane },
			{ PaneType.Versus, versusPane },
			{ PaneType.DailyRewards, dailyRewardsPane },
			{ PaneType.DailyTasks, dailyTasksPane }
		};
		// Every pane starts hidden; Start pushes the ones needed and shows the top.
		foreach (var kvp in panes) {
			kvp.Value.gameObject.SetActive(false);
		}
		Time.timeScale = 1f;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		TutorialManager.Instance.ResetPane();
		RefreshTopBarVisibility();
	}

	private void Start() {
		Global.LateInit();
        foreach(var kvp in panes) {
			kvp.Value.Init();
		}
		deliveryWindow.Init();

		// mainPane stays at the bottom; GoBackTo and RemovePane act only when more than one pane
		// is stacked.
		paneStack.Push(mainPane);
		// A set Race.current means the scene was entered after a race.
		if (Race.current != null) {
			StartFromRaceResults();
		} else if (isFirstMenuEntry && DailyRewardsManager.Instance.ShouldRedirectToPane()) {
			paneStack.Push(dailyRewardsPane);
			DailyRewardsManager.Instance.hasRedirectedThisSession = true;
		}
		PromotionManager.Instance.DecrementStarterPackCounter();
		// Shows whichever pane ended up on top after the pushes above.
		ShowTopPane();

		EscapeButtonHandler.Register(this);

		mainShowcase.ForceSetActive(false);
		specialShowcase.ForceSetActive(false);

		Application.targetFrameRate = 60;

		if (TutorialManager.Instance.Step == TutorialStep.ChooseName) {
			initialNameWindow.Show();
		}

		// Without a Loader, nothing else would clear this flag.
		if (Loader.instance == null) {
			this.Invoke(DisableInputSuppressionByLoader, 0.25f);
		}

		if (DistributedPrefs.CanAsk()) {
			DistributedPrefs.AskForPermission(DistributedPrefsPermissionCallback);
		}
		// Cleared last, so the redirect check above still sees the first entry.
		isFirstMenuEntry = false;
	}

	/// <summary>
	/// Versus mode shows newBar, otherwise oldBar; only the visible bar is initialized, while both
	/// get the Christmas setting.
	/// </summary>
	public void RefreshTopBarVisibility() {
		bool isVersus = VersusManager.Instance.modeEnabled;
		oldBar.gameObject.SetActive(!isVersus);
		newBar.gameObject.SetActive(isVersus);

		bool isXmas = GameData.instance.xmasEnabled;
		oldBar.SetXmas(isXmas);
		newBar.SetXmas(isXmas);

		if (!isVersus) {
			oldBar.Init();
		}
		else {
			newBar.Init();
		}
	}

	private void DisableInputSuppressionByLoader() {
		InputSuppressedByLoader = false;
	}

	private void DistributedPrefsPermissionCallback() {
		if (DistributedPrefs.Allowed) {
			DistributedPrefs.Init();
			// Reloads game data and restarts this scene so the menu is rebuilt from it.
			Global.ForceReload(true);
			PopupManager.ClearAll();
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>
	/// Called only when Race.current is set. It reports the result, then for a finished race pushes
	/// follow-up panes above mainPane, with resultsPane last so it shows first.
	/// </summary>
	private void StartFromRaceResults() {
		GameSessionInfo.totalGameCount++;
		Race race = Race.current;
		if (race.forfeited) {
			RaceManager.Instance.RaceForfeited(race.raceData);
		}
		else {
			RaceManager.Instance.RaceFinished(race.raceData, race.HasPlayerWon(), true);
		}

		// Tutorial races stop after the race manager is told, with no rewards, statistics or pane
		// changes, and Race.current is cleared.
		if(race.RaceVariant == RaceVariant.Tutorial) {
			Race.current = null;
			return;
		}

		if (!race.forfeited) {
			if (race.HasPlayerWon()) {
				AchievementManager.Instance.AddWonRace();
			}
			else {
				AchievementManager.Instance.ResetWonRaceStreak();
			}
			GameSessionInfo.RaceCompleted(race.raceData, race.HasPlayerWon());
			Reward totalReward = race.GetTotalReward();
			// Daily races do not count toward per-car profile bests or wins.
			if (race.RaceVariant != RaceVariant.Daily && race.RaceVariant != RaceVariant.Tutorial) {
				string carId = CarManager.Instance.CurrentPlayerCarId;
				resultsPane.isPlayerBest =
					ProfileData.RaceCompleted(race.raceData.distance, race.playerResult.timeMillis, race.raceData.Tier, carId);
				if (race.HasPlayerWon()) {
					ProfileData.RaceWonWithCar(carId);
				}
            }
			PlayerData.AddReward(totalReward, false);
			// On a win the bet value is subtracted from the versus currency earned; for example,
			// 150 earned with a bet of 50 changes the points by 100.
			if(race.RaceVariant == RaceVariant.Versus && totalReward.VersusCurrency > 0) {
				int changeValue = totalReward.VersusCurrency;
				if(race.HasPlayerWon()) {
					changeValue -= ((VersusRaceData)race.raceData).betValue;
				}
				VersusManager.Instance.ChangeVersusPoints(race.raceData.Tier, changeValue);
			}

			ProfileData.AddShifts(race.playerResult.earlyShifts, race.playerResult.perfectShifts, race.playerResult.lateShifts);

			if (race.playerCarParams.isBoosted) {
				ProfileData.AddPowerBoost();
			}
			ProfileData.AddReward(totalReward);

			if (race.playerResult.replay != null) {
				VersusManager.Instance.SaveLocalPlayerReplay(race.playerResult.replay);
			}

			// For versus, the stack becomes main, map, versus, results, so backing out of results
			// lands on versus and then the map.
			if(race.RaceVariant == RaceVariant.Versus) {
				paneStack.Push(mapPane);
				versusPane.tier = race.raceData.Tier;
				paneStack.Push(versusPane);
			}
			else if (DailyRewardsManager.Instance.ShouldRedirectToPane()) {
				paneStack.Push(dailyRewardsPane);
				DailyRewardsManager.Instance.hasRedirectedThisSession = true;
			}
			else if (DailyTasksManager.Instance.ShouldRedirectToPane()) {
				paneStack.Push(dailyTasksPane);
			}

			paneStack.Push(resultsPane);
		}
		else if (race.quitToShop) {
			paneStack.Push(shopPane);
		} else if (race.quitByDisconnect) {
			paneStack.Push(mapPane);
			versusPane.tier = Race.current.raceData.Tier;
			paneStack.Push(versusPane);
		}
		// Only forfeits clear Race.current here.
		if (race.forfeited) {
			Race.current = null;
		}

		// Restores the upgrades recorded by AutoAdjustAndGoRace before it adjusted the car for the
		// race.
		if (CarManager.Instance.preRacePlayerUpgrades != null) {
			CarManager.Instance.RestorePreRaceUpgrades();
			InfoBar.instance.ResetCar();
		}
	}

	/// <summary>
	/// Pushes the target pane and starts hiding the current one; the new top is shown later, when
	/// the old pane calls PaneHidden. With canBackToPrevious false, the current pane is popped
	/// first so going back skips it. forceNextPane overrides the requested target.
	/// </summary>
	public void ShowPane(PaneType paneToShow, bool canBackToPrevious = true) {
		Pane oldPane = paneStack.Peek();
		Pane paneToPush = null;
		if (forceNextPane != null) {
			// When this push happens, the check below finds the forced pane already on top and
			// does not push it again.
			if (canBackToPrevious) {
				paneStack.Push(panes[forceNextPane.Value]);
			}
			paneToPush = panes[forceNextPane.Value];
			paneToShow = forceNextPane.Value;
			forceNextPane = null;
		}
		else {
			paneToPush = panes[paneToShow];
		}

		// Asking for the pane already on screen changes nothing.
		if (oldPane != paneToPush) {
			if (!canBackToPrevious) {
				paneStack.Pop();
			}
			// Avoids a duplicate entry when the target was pushed above or is the entry just below
			// a popped pane.
			if (paneStack.Peek().type != paneToShow) {
				paneStack.Push(paneToPush);
			}

			ToggleTopBar(paneToPush.hasTopBar);
			ToggleBackButton(paneToPush.hasBackOnTopBar);
			oldPane.Hide();
		}
	}

	/// <summary>
	/// Removes every stacked pane of this type, but only when it is not the top and more than one
	/// pane is stacked.
	/// </summary>
	public void RemovePane(PaneType paneToRemove) {
		if (paneStack.Count > 1) {
			if (paneStack.Peek().type != paneToRemove) {
				paneStack.RemoveAll(p => p.type == paneToRemove);
			}
		}
	}

	public void ToggleTopBar(bool shouldShow) {
		InfoBar.instance.Toggle(shouldShow);
	}

	public void ToggleBackButton(bool shouldShow) {
		InfoBar.instance.ToggleBackButton(shouldShow);
	}

	public void GoBack() {
		GoBackTo();
	}

	/// <summary>
	/// Pops and hides the top pane; PaneHidden then shows the new top. A forced pane or
	/// paneToBackTo is pushed onto the remaining stack instead of unwinding to it. A pane that
	/// cannot hide yet is asked to prepare instead. At the bottom pane, back toggles the quit
	/// popup.
	/// </summary>
	public void GoBackTo(PaneType? paneToBackTo = null) {
		if (paneStack.Count > 1) {
			Pane oldPane = paneStack.Peek();
			if (oldPane.CanHide()) {
				paneStack.Pop();
				if (forceNextPane != null) {
					paneStack.Push(panes[forceNextPane.Value]);
					forceNextPane = null;
				} else if (paneToBackTo != null) {
					paneStack.Push(panes[paneToBackTo.Value]);
				}

				oldPane.Hide();
			}
			else {
				oldPane.PrepareToHide();
			}
		}
		else {
			quitConfirmPopup.SetActive(!quitConfirmPopup.activeSelf);
		}
	}

	public void ShowTopPane() {
		Pane currentPane = paneStack.Peek();
		currentPane.Show();
		ToggleTopBar(currentPane.hasTopBar);
		ToggleBackButton(currentPane.hasBackOnTopBar);
	}

	public void RefreshCurrentPane() {
		if(paneStack.Count > 0) {
			paneStack.Peek().Refresh();
		}
	}

	public PaneType GetCurrentPaneType() {
		return paneStack.Peek().type;
	}

	/// <summary>
	/// Blocks input from the moment a pane starts hiding until the next pane reports it has been
	/// shown.
	/// </summary>
	public void PaneWillHide(Pane pane) {
		InputSuppressed = true;
	}

	public void PaneHidden(Pane pane) {
		ShowTopPane();
	}

	public void PaneShown(Pane pane) {
		if(PaneLoadedEvent != null) {
			PaneLoadedEvent(pane.type);
		}
		// Lifts the block set in PaneWillHide or ProceedWithRace.
		InputSuppressed = false;
	}

	public void ShowLeaderboards() {
	}

	public void ShowAchievements() {
	}

	public void ShowDealerFromMain() {
		dealerPane.EnteredFromMain();
		ShowPane(PaneType.CarShop);
	}

	public void ShowOptions() {
		ShowPane(PaneType.Options);
	}

	public void ShowShop() {
		ShowPane(PaneType.Shop);
	}

	public void ShowShop(CurrencyType currencyType) {
		ShowPane(PaneType.Shop);
		shopPane.ForceWindow(currencyType);
	}

	public void ShowUpgrades() {
		ShowPane(PaneType.Upgrades);
	}

	public void ShowUpgrades(string carId, UpgradeType upgradeType, int level) {

		upgradePane.SetFor(carId, upgradeType, level);
		ShowPane(PaneType.Upgrades);
	}

	public void ShowGarage() {
		ShowPane(PaneType.Garage);
	}

	public void ShowCustomize() {
		ShowPane(PaneType.Customize);
	}

	public void ShowMechanic() {
		mechanicPane.SetMode(MechanicPane.Mode.Race);
		ShowPane(PaneType.Mechanic);
	}

	public void ShowMechanic(MechanicPane.Mode mode) {
		mechanicPane.SetMode(mode);
		ShowPane(PaneType.Mechanic);
	}

	public void ShowVersus(int tier) {
		versusPane.tier = tier;
		ShowPane(PaneType.Versus);
	}

	public void ShowQuickUpgrades(int reqRating, int targetTime, int tier) {
		quickUpgradesWindow.SetTargetTime(targetTime, tier);
		quickUpgradesWindow.Show();
		quickUpgradesWindow.SetReqRating(reqRating);
	}

	/// <summary>
	/// Records the current upgrades before adjusting, so StartFromRaceResults can restore them
	/// after the race.
	/// </summary>
	public void AutoAdjustAndGoRace(int reqRating) {
		CarManager.Instance.RecordPreRaceUpgrades();
		CarManager.Instance.AutoAdjustCurrentPlayerCar(reqRating);
		InfoBar.instance.ResetCar();
		GoRace();
	}

	public void ShowPendingBossCar() {
		bossCarPane.SetForBeatenTier(PromotionManager.Instance.PendingBossCarTier.Value);
		ShowPane(PaneType.BossCar);
	}

	/// <summary>
	/// Retries the last requested race and serves as a popup callback; it does nothing before any
	/// race has been requested.
	/// </summary>
	public void GoRace() {
		if(currentRaceData != null) {
			GoRace(currentRaceData);
		}
	}

	public void GoRace(RaceData raceData) {
		CarParams playerCarParams = CarManager.Instance.CurrentPlayerCar.GetParams();
		GoRace(raceData, playerCarParams);
	}

	public void GoRace(RaceData raceData, CarParams playerCarParams) {
		currentRaceData = raceData;
		if (lastRaceData != raceData) {
			lastRaceData = raceData;
			askedAboutImpossibleRace = false;
		}
		// Without enough fuel, the mechanic opens in fuel mode instead.
		if (PlayerData.CanSpendFuel(raceData.fuelCost)) {
			CarData playerCar = CarManager.Instance.GetCar(playerCarParams.id);
			if (raceData.IsCarValid(playerCarParams)) {
				RaceDifficulty relativeDiff = RaceManager.Instance.CalcRelativeDifficultyByTime(raceData.Tier, raceData.targetTime,
					playerCarParams.GetSimTime(false));
				// Warns once per race about an impossible target time. Daily, master and versus
				// races are exempt, and the warning appears only when multiplayer is unavailable
				// or the race is a boss race. The popup's retry goes through GoRace again and
				// skips this check because the flag is set.
				if (relativeDiff == RaceDifficulty.Impossible && raceData.Variant != RaceVariant.Daily && raceData.Variant != RaceVariant.Master &&
					raceData.Variant != RaceVariant.Versus && !askedAboutImpossibleRace && (!MultiplayerController.CanUseMultiplayer() || raceData.Variant == RaceVariant.Boss)) {
					askedAboutImpossibleRace = true;
					PopupManager.CreateRaceImpossiblePopup(ShowUpgrades, GoRace);
				}
				else if (raceData.Variant != RaceVariant.Daily && PlayerData.Fuel == raceData.fuelCost && DailyManager.Instance.CanRace() && !askedAboutLastFuelDaily) {
					askedAboutLastFuelDaily = true;
					PopupManager.CreateLowFuelDailyPopup(GoRace, ForceRaceToDaily);
				}
				else {
					if(MultiplayerController.CanUseMultiplayer() && MultiplayerController.nextUsedOpponent != null) {
						MultiplayerPlayerData.MarkOpponentAsUsed(MultiplayerController.nextUsedOpponent);
						MultiplayerController.IsInMultiplayerRace = true;
					}
					ProceedWithRace(raceData, playerCarParams);
				}
			}
			else {
				// The race does not start; the resolver handles the car's unmet requirements.
				raceReqResolver.ResolveRequirements(raceData, playerCarParams, playerCar);
			}
		}
		else { 
			ShowMechanic(MechanicPane.Mode.Fuel);
		}
	}

	private void ProceedWithRace(RaceData raceData, CarParams carParams) {
		if (raceData.Variant == RaceVariant.Zone && !TutorialManager.Instance.IsDone()) {
			TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.ZoneRaceStarted);
		}
		// Fuel is spent before the race is set up.
		PlayerData.TrySpendingFuel(raceData.fuelCost, false);
		if (raceData.Variant == RaceVariant.Daily) {
			Race.SetNewDailyRace(raceData);
			DailyManager.Instance.RaceFinished(false);
		}
		else {
			Race.SetNew(raceData, carParams);
			// Each pending mechanic race is used up by one non-daily race and counted as a power
			// boost.
			if (PlayerData.MechanicRaces > 0) {
				PlayerData.SpendMechanicRace();
				ProfileData.AddPowerBoost();
			}
		}
		if(raceData.Variant == RaceVariant.Versus) {
			VersusRaceData vRaceData = raceData as VersusRaceData;
			PlayerData.TrySpendingCurrency(CurrencyType.Versus, vRaceData.betValue);
		}
		// With limited fuel, the fuel loss is animated and LoadMap receives 1f.
		if (!PlayerData.UnlimitedFuel) {
			InfoBar.instance.fuelDisplay.AnimateForFuelLoss();
			RaceLoader.LoadMap(1f);
		}
		else {
			RaceLoader.LoadMap();
		}
		if (TutorialManager.Instance.Step == TutorialStep.ZoneRaceExplained || TutorialManager.Instance.Step == TutorialStep.ZoneRaceStarted ) {
			// set tutorial item when race will begin
			MenuTutorialItems.instance.SetForRaceWillStart();
		}
		// Keeps menu input blocked while the race scene loads.
		InputSuppressed = true;
	}

	private void ForceRaceToDaily() {
		GoRace(DailyManager.Instance.GetCurrentRace());
	}

	/// <summary>
	/// Passes itself as the popup callback, so pending levels are awarded one popup at a time until
	/// none remain.
	/// </summary>
	public void AwardPendingLevels() {
		if(PlayerData.IsLevelPending()) {
			PlayerLevelData levelAwardResult = PlayerData.AwardLevel();
			levelPopup.Show((int)PlayerData.Level, levelAwardResult, AwardPendingLevels);
		}
	}

	private void QuitConfirmedAction() {
		GoBack();
		MultiplayerController.DeclinedMultiplayer = false;
		MultiplayerController.lostConnectionInThisSession = false;
		// Sends the app to the background through the Android activity rather than ending the
		// process.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call<bool>("moveTaskToBack", true);
		}
		ADManager.Quite_the_game ();
	}

	private void QuitCancelledAction() {
		quitConfirmPopup.SetActive(false);
	}

	public void EscapeButtonAction() {
		// The tutorial can block back navigation through its "escape" action.
		if(InputEnabled && !TutorialManager.Instance.IsActionRestricted("escape")) {
			GoBack();
		}
	}

	private void OnApplicationPause(bool paused) {
		if (Global.PauseEventSuppressed()) {
			return;
		}
		// On resume, refreshes the current pane unless input is blocked.
		if (!paused && InputEnabled) {
			RefreshCurrentPane();
		}
	}

	private void OnDestroy() {
		EscapeButtonHandler.Deregister(this);
		instance = null;
	}

    public Camera GetUICamera() {
        return mainCam;
    }

    public Camera GetShowcaseCamera() {
        return mainShowcase.GetCurrentCamera();
    }

	static string GetTag() {
		return "[Menu] ";
	}

    public CarPreviewGenerator previewGenerator;

    [SerializeField]
    Menu.PlayerInfo.InfoBar oldBar;
    [SerializeField]
    Menu.PlayerInfo.InfoBar newBar;
}
