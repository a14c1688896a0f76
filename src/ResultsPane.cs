/*
 * Runs the end-of-race results screen. When shown, it reads Race.current, fills the player and
 * opponent panels, starts the reward count-up and car animation, and schedules timed reveals while
 * menu input is held off. One timing group, versus or normal, supplies every delay. ShowBest and
 * AllAnimationsFinished fire from scheduled invokes, and SkipAction completes all tweens and runs
 * whichever of those steps the progress flags show are still pending. After the animations, each
 * RollOutPopups call offers at most one follow-up. Button callbacks route to other panes or to
 * store purchases, and hiding restores pre-race upgrades, cleans versus data and clears
 * Race.current.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using MIVEFEN.Localization;
using TapjoyUnity;

public class ResultsPane : Pane {

	/// <summary>
	/// Captured from Race.current in ShowResults and kept after WillHide nulls Race.current, so
	/// later button actions such as RestartAction and ShareAction can still read it.
	/// </summary>
	Race race;

	[SerializeField]
	ResultsRacerInfo playerDisplay;
	[SerializeField]
	ResultsRacerInfo opponentDisplay;
	[SerializeField]
	ResultsRacerInfo versusPlayerDisplay;
	[SerializeField]
	ResultsRacerInfo versusOpponentDisplay;

	[SerializeField]
	ResultsRewards rewardDisplays;
	[SerializeField]
	GameObject newBest;

	[SerializeField]
	GameObject skipCollider;

	[SerializeField]
	TextMesh totalCashDisplay;
	[SerializeField]
	TextMesh totalPremiumDisplay;
	[SerializeField]
	GameObject totalPremiumGroup;
	[SerializeField]
	GameObject restartButton;

	/// <summary>
	/// ShowBest reveals the new-best badge only when this is true.
	/// </summary>
	public bool isPlayerBest;

	[SerializeField]
	Transform bottomBar;
	[SerializeField]
	ResultsButtonGroup buttons;
	[SerializeField]
	ResultsCarAnim carAnim;
	[SerializeField]
	GameObject versusLabel;

	/// <summary>
	/// Progress flags let SkipAction run only the steps the timed invokes have not run yet, and
	/// stop the results setup, the ranking window and sharing from repeating.
	/// </summary>
	bool bestShown = false;
	bool popupsRolled = false;
	bool topBarRefreshed = false;
	bool shownResults = false;
	bool shownRankingWindow = false;
	bool shared = false;
	bool skippedAlready = false;

	/// <summary>
	/// Picked in ShowResults. Versus races get the shorter group, so the bottom bar and popups
	/// arrive after 4.0 s instead of 7.0 s.
	/// </summary>
	TimingGroup currentTimingGroup;
	/// <summary>
	/// Delays in seconds for non-versus races. The opponent panel exits at 6.0 s, one second before
	/// the 7.0 s mark when the bottom bar slides in and AllAnimationsFinished runs.
	/// </summary>
	TimingGroup normalTimingGroup = new TimingGroup{
		detailedStatsDelay = 5.5f,
		totalAnimationTime = 7.0f,
		opponentExitDelay = 6.0f,
		showBestDelay = 4.0f,
		winnerStatusDelay = 2.0f,
		loserStatusDelay = 3.0f
	};

	TimingGroup versusTimingGroup = new TimingGroup{
		detailedStatsDelay = 2.8f,
		totalAnimationTime = 4.0f,
		opponentExitDelay = 3.0f,
		showBestDelay = 1.0f,
		winnerStatusDelay = 0.5f,
		loserStatusDelay = 1.0f
	};

	/// <summary>
	/// detailedStatsDelay feeds the reward display, the winner and loser delays stagger each racer
	/// panel's StartAnimation, and totalAnimationTime schedules both the bottom bar and
	/// AllAnimationsFinished.
	/// </summary>
	class TimingGroup {
		public float detailedStatsDelay;
		public float totalAnimationTime;
		public float opponentExitDelay;
		public float showBestDelay;
		public float winnerStatusDelay;
		public float loserStatusDelay;
	}

	/// <summary>
	/// ShowResults runs at most once per pane instance because shownResults stays set. The
	/// fuel-event subscription made here is removed in WillHide and WillDestroy.
	/// </summary>
	protected override void WillShow() {
		base.WillShow();

		if(!shownResults)
			ShowResults();
		PlayerData.FuelTankExtendedEvent += FuelTankExtendedCallback;
		// Stays set until ShowFinished, AllAnimationsFinished or SkipAction writes it again.
		MenuControl.InputSuppressed = true;

		if (Race.current.RaceVariant == RaceVariant.Versus)
			Menu.PlayerInfo.InfoBar.instance.carDisplay.SetPlayerCar(CarManager.Instance.GetPlayerCar(Race.current.playerCarParams.id));
	}

	protected override void ShowFinished(){
		base.ShowFinished();
		MenuControl.InputSuppressed = !skipCollider.activeSelf;
	}

	/// <summary>
	/// Depends on the race field captured in ShowResults, because Race.current is set to null at
	/// the end of this method.
	/// </summary>
	protected override void WillHide() {
		base.WillHide();
		carAnim.Clear();
		carAnim.SetActive(false);
		MenuControl.instance.RemovePane(type);
		PlayerData.FuelTankExtendedEvent -= FuelTankExtendedCallback;
		// Upgrades applied only for the race are restored, and the info bar car reset, only when a
		// pre-race snapshot exists.
		if(CarManager.Instance.preRacePlayerUpgrades != null) {
			CarManager.Instance.RestorePreRaceUpgrades();
			Menu.PlayerInfo.InfoBar.instance.ResetCar();
		}
		if (race.raceData.Variant == RaceVariant.Versus) {
			var versusData = (VersusRaceData)race.raceData;
			versusData.Cleanup();
		}
		Race.current = null;
		Menu.PlayerInfo.InfoBar.instance.ResetCar();
	}

	/// <summary>
	/// Returns early without setting shownResults when raceData is null, so the next WillShow tries
	/// again.
	/// </summary>
	void ShowResults() {
		race = Race.current;
		if(race.raceData == null)
			return;
		rewardDisplays.SetActive(true);

		currentTimingGroup = race.raceData.Variant == RaceVariant.Versus ? versusTimingGroup : normalTimingGroup;

		FillPlayerResult();
		FillOpponentResult();

		// The breakdown uses versus currency for versus races and cash otherwise. r is the full
		// total reward passed alongside the individual parts.
		var r = race.GetTotalReward();
		var relevantCurrency = race.raceData.Variant == RaceVariant.Versus ? CurrencyType.Versus : CurrencyType.Cash;
		rewardDisplays.SetAnimated(
			relevantCurrency,
			race.GetBaseReward().GetCurrency(relevantCurrency),
			race.GetIdealShiftReward().GetCurrency(relevantCurrency),
			race.GetIdealStartReward().GetCurrency(relevantCurrency),
			race.GetDecalReward().GetCurrency(relevantCurrency),
			race.GetBetReward().GetCurrency(relevantCurrency),
			r,
			currentTimingGroup.detailedStatsDelay
		);
		newBest.SetActive(false);

		// While a demo tier is pending, or the tutorial is unfinished with its boss-lost step not
		// done, the buttons stay hidden and the bottom bar never slides in.
		if(RaceManager.Instance.GetLowestPendingDemoTier() != null || (!TutorialManager.Instance.IsDone() && !TutorialManager.Instance.StepIsDone(TutorialStep.BossRaceLost)))
			buttons.Hide();
		else {
			buttons.SetFor(race.HasPlayerWon(), race.RaceVariant, race.playerResult.timeMillis, race.opponentResult.timeMillis);

			// From() with SetRelative() starts the bar 600 units below its resting place and
			// raises it over 0.5 s once totalAnimationTime has passed. The woosh plays 0.3 s after
			// the slide begins.
			bottomBar.DOLocalMoveY(-600, 0.5f).From().SetRelative()
					 .SetDelay(currentTimingGroup.totalAnimationTime).SetEase(Ease.OutSine)
					 .OnStart(BottomBarWillAppear);
		}

		if(race.raceData.Variant == RaceVariant.Versus) {
			carAnim.PlayForVersus(currentTimingGroup.opponentExitDelay);
		} else {
			carAnim.Play(currentTimingGroup.opponentExitDelay);
		}

		versusLabel.SetActive(race.raceData.Variant == RaceVariant.Versus);
		// Reparents the versus label under whichever opponent panel is in use, so it moves with
		// that panel, including its exit tween.
		versusLabel.transform.parent = (race.raceData.Variant == RaceVariant.Versus ? versusOpponentDisplay : opponentDisplay).transform;

		// SkipAction cancels these pending invokes and runs any skipped step itself.
		this.Invoke(ShowBest, currentTimingGroup.showBestDelay);
		this.Invoke(AllAnimationsFinished, currentTimingGroup.totalAnimationTime);

		shownResults = true;
	}

	void ShowBest() {
		bestShown = true;
		newBest.SetActive(isPlayerBest);
	}

	/// <summary>
	/// Ends the timed sequence and turns off the skip collider, so taps no longer trigger
	/// SkipAction.
	/// </summary>
	void AllAnimationsFinished() {
		RollOutPopups();
		RefreshTopBarVals();
		skipCollider.SetActive(false);

		MenuControl.InputSuppressed = false;

	}

	void BottomBarWillAppear() {
		this.Invoke(PlayBottomBarSound, 0.3f);
	}

	void PlayBottomBarSound() {
		MenuAudio.instance.PlayWoosh2();
	}

	/// <summary>
	/// Passed to the ranking window as its button action. Because shownRankingWindow is already
	/// set, this second pass continues to the later popups.
	/// </summary>
	void RankingWindowClosed() {
		RollOutPopups();
	}

	/// <summary>
	/// Checks cases in priority order and stops at the first match: a pending boss car, daily
	/// routing, the first-win ranking window in normal races, then, only after the tutorial, the
	/// decal prompt, loss advice, special promotion, or finally pending level awards.
	/// </summary>
	void RollOutPopups() {
		popupsRolled = true;

		var promotionManager = PromotionManager.Instance;

		if(promotionManager.PendingBossCarTier != null) {
			var popup = PopupManager.GetCleanCharPopup();
			popup.Init(MenuControl.instance.ShowPendingBossCar);
			popup.SetPic("seller");
			popup.SetLabel("popup_boss_hello_label");
			popup.SetBody("popup_boss_car_intro");
			popup.SetButtons(
				new PopupButtonParams(PopupButton.Variant.Orange, MenuControl.instance.ShowPendingBossCar, true, "popup_sure")
			);
			return;
		}

		switch(race.RaceVariant) {
			case RaceVariant.Daily: {
					// Daily races only set the next pane here and never reach the popups or level
					// awards below.
					MenuControl.instance.forceNextPane = PaneType.Daily;
					if(race.HasPlayerWon())
						MenuControl.instance.dailyPane.SetForAnimation();
				}
				return;
			case RaceVariant.Normal: {
					if(!shownRankingWindow && race.HasPlayerWon()) {
						var window = MenuControl.instance.rankingWindow;
						if(MultiplayerController.CanUseMultiplayer(Race.current.raceData.Variant))
							window = MenuControl.instance.rankingWindowMultiplayer;
						window.SetForTier(race.raceData.Tier, true);
						window.AnimateForNext();
						window.SetButtonAction(RankingWindowClosed);
						window.Show();
						shownRankingWindow = true;
						return;
					}
				}
				break;
		}

		// During the tutorial nothing further is offered, including pending level awards.
		if(!TutorialManager.Instance.IsDone())
			return;

		var car = CarManager.Instance.CurrentPlayerCar;
		if(car.NeedsCustomization() && race.RaceVariant != RaceVariant.Daily) {
			// The post-decrement means the prompt shows only when the counter was already 0 or
			// less, then resets it to 4. Starting from 4, the next four eligible results are
			// skipped and the fifth shows it.
			if(car.decalPromptCounter-- <= 0) {
				car.decalPromptCounter = 4;
				var popup = PopupManager.GetCleanCharPopup();
				popup.Init(null);
				popup.SetPic("agent");
				popup.SetLabel("popup_boss_hello_label");
				popup.SetBody("popup_get_decal");
				popup.SetButtons(
					new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"),
					new PopupButtonParams(PopupButton.Variant.Orange, MenuControl.instance.ShowCustomize, true, "popup_sure")
				);
				return;
			}
		}

		// Upgrade advice appears when timesLostLastRace is a multiple of 3, such as 3 or 6, the
		// car can still be upgraded, and the race is neither Modified nor Daily.
		if(!PlayerData.IsLevelPending() && !race.HasPlayerWon() && (GameSessionInfo.timesLostLastRace % 3 == 0) &&
			!CarManager.Instance.CurrentPlayerCar.IsUpgradedToMax() && race.RaceVariant != RaceVariant.Modified && race.RaceVariant != RaceVariant.Daily) {
			var popup = PopupManager.GetCleanCharPopup();
			popup.Init(null);
			popup.SetPic("agent");
			popup.SetLabel("popup_boss_hello_label");
			popup.SetBody("popup_consecutive_losses");
			popup.SetButtons(
				new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"),
				new PopupButtonParams(PopupButton.Variant.Orange, MenuControl.instance.ShowUpgrades, true, "popup_sure")
			);
		} else if(!PlayerData.IsLevelPending() && PromotionManager.Instance.IsEligibleForSpecialPromo()) {
			var popup = PopupManager.GetCleanCharPopup();
			popup.Init(GoToSpecialPromotion);
			popup.SetPic("seller");
			popup.SetLabel("popup_boss_hello_label");
			popup.SetBody("popup_special_promotion");
			popup.SetButtons(
				new PopupButtonParams(PopupButton.Variant.Orange, GoToSpecialPromotion, true, "popup_ok")
			);
		} else if(!PlayerData.IsLevelPending() && !race.HasPlayerWon() && (GameSessionInfo.timesLostLastRace % 2 == 0) &&
			RaceManager.Instance.CalcRelativeDifficultyByTime(race.raceData.Tier, race.raceData.targetTime, race.playerCarParams.GetSimTime(false)) != RaceDifficulty.Impossible) {
			var popup = PopupManager.GetCleanCharPopup();
			popup.Init(null);
			popup.SetPic("mechanic");
			popup.SetLabel("popup_boss_hello_label");
			popup.SetBody("popup_losses_mechanic");
			popup.SetButtons(
				new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"),
				new PopupButtonParams(PopupButton.Variant.Orange, MechanicAction, true, "popup_ok")
			);
		} else {
			CheckForLevels();
		}
	}

	void CheckForLevels() {
		MenuControl.instance.AwardPendingLevels();
	}

	void RefreshTopBarVals(){
		topBarRefreshed = true;
		PlayerData.Refresh();
	}

	/// <summary>
	/// True only when the variant allows multiplayer, a multiplayer race is flagged, and the
	/// controller instance exists, using Unity's object-to-bool test.
	/// </summary>
	bool IsMultiplayer() {
		return MultiplayerController.CanUseMultiplayer(Race.current.RaceVariant) && MultiplayerController.IsInMultiplayerRace && MultiplayerController.instance;
	}

	/// <summary>
	/// Uses the versus or normal panel and hides the other one. Daily races show the override car
	/// name and a police badge. The winner panel animates at winnerStatusDelay and the loser later,
	/// for example 2.0 s versus 3.0 s in normal races.
	/// </summary>
	void FillPlayerResult() {
		ResultsRacerInfo info;
		if(race.RaceVariant == RaceVariant.Versus) {
			info = versusPlayerDisplay;
			info.SetActive(true);
			playerDisplay.SetActive(false);
		} else {
			info = playerDisplay;
			info.SetActive(true);
			versusPlayerDisplay.SetActive(false);
		}
		var playerResult = race.playerResult;
		var playerCarData = CarManager.Instance.GetCar(race.playerCarParams.id);
		var carName = race.RaceVariant == RaceVariant.Daily ? (race.raceData as DailyRaceData).carNameOverride : playerCarData.displayName;
		var playerName = PlayerData.Name;
		info.SetRacer(playerName, carName, race.playerCarParams.Rating, playerCarData.tier);
		if(race.RaceVariant == RaceVariant.Daily)
			info.SetPolice();

		if(IsMultiplayer()){
		} else if(race.RaceVariant == RaceVariant.Versus) {
			info.SetMultiplayerAvatar((race.raceData as VersusRaceData).playerAvatarSprite);
		}
		info.SetRaceResult(
			race.HasPlayerWon(),
			playerResult.timeMillis,
			playerResult.finishSpeed,
			playerResult.timeTo60Millis,
			playerResult.timeTo100Millis
		);
		info.StartAnimation(race.HasPlayerWon() ? currentTimingGroup.winnerStatusDelay : currentTimingGroup.loserStatusDelay);
	}

	void FillOpponentResult() {
		ResultsRacerInfo info;
		if(race.RaceVariant == RaceVariant.Versus) {
			info = versusOpponentDisplay;
			info.SetActive(true);
			opponentDisplay.SetActive(false);
		} else {
			info = opponentDisplay;
			info.SetActive(true);
			versusOpponentDisplay.SetActive(false);
		}
		// With no opponent, the panel is hidden and no exit tween is scheduled.
		if(race.opponent != null) {
			var opponentResult = race.opponentResult;
			info.SetActive(true);
			var opponentCarId = race.opponent.carParams.id;
			var opponentCarData = CarManager.Instance.GetCar(opponentCarId);
			var opponentName = race.opponent.Name;
			info.SetRacer(opponentName, opponentCarData.displayName, race.opponent.rating, opponentCarData.tier);

			if(IsMultiplayer()) {
			} else if(race.RaceVariant == RaceVariant.Versus) {
				info.SetMultiplayerAvatar((race.raceData as VersusRaceData).opponentAvatarSprite);
			} else if(race.RaceVariant == RaceVariant.Daily) {
				info.SetCriminal((race.raceData as DailyRaceData).criminalPicIndex);
			} else if(race.RaceVariant == RaceVariant.Boss) {
				info.SetBoss((race.raceData as BossRaceData).picIdOverride);
			}
			info.SetRaceResult(
				!race.HasPlayerWon(),
				opponentResult.timeMillis,
				opponentResult.finishSpeed,
				opponentResult.timeTo60Millis,
				opponentResult.timeTo100Millis
			);
			info.StartAnimation(race.HasPlayerWon() ? currentTimingGroup.loserStatusDelay : currentTimingGroup.winnerStatusDelay);
			// Slides the panel 800 units down over 0.5 s after opponentExitDelay and plays a swish
			// as the slide starts.
			info.transform.DOLocalMoveY(-800.0f, 0.5f).SetRelative()
					.SetDelay(currentTimingGroup.opponentExitDelay).OnStart(OpponentWillHide);

		} else {
			info.SetActive(false);
		}
	}

	void OpponentWillHide() {
		MenuAudio.instance.PlaySwish();
	}

	void GoToSpecialPromotion() {
		MenuControl.instance.dealerPane.SetForSpecialPromo();
		MenuControl.instance.GoBackTo(PaneType.CarShop);
	}

	/// <summary>
	/// Completes every active DOTween tween, not only this pane's, then cancels pending invokes and
	/// runs each step whose flag shows it has not happened. skippedAlready turns repeat taps into
	/// no-ops.
	/// </summary>
	void SkipAction() {
		if(skippedAlready)
			return;
		skippedAlready = true;
		rewardDisplays.SetActive(true);
		opponentDisplay.SetActive(false);
		carAnim.ForceFinish();
		DOTween.CompleteAll();
		rewardDisplays.ForceFinish();
		// Must run before the flag checks; otherwise the scheduled AllAnimationsFinished would
		// still fire later and roll out popups a second time.
		this.CancelInvoke();
		if(!bestShown)
			ShowBest();
		if(!popupsRolled)
			RollOutPopups();
		if(!topBarRefreshed)
			RefreshTopBarVals();
		skipCollider.SetActive(false);
		MenuControl.InputSuppressed = false;
	}

	void RestartAction() {
		MultiplayerController.RaceWasRestarted = true;
		MenuControl.instance.GoRace(race.raceData);
	}

	/// <summary>
	/// Connectivity is checked before the shared flag, so an offline tap does not use up the single
	/// share.
	/// </summary>
	void ShareAction() {
		if(!Connectivity.IsInternetConnected()) {
			PopupManager.CreateNoNetPopup();
			return;
		}
		if(shared)
			return;
		shared = true;
		SocialMedia.instance.ShareRace(race);
	}

	void ProfileAction() {
		MenuControl.instance.GoBackTo(PaneType.Profile);
	}

	void FreeFuelAction() {
		GameSessionInfo.resultsOfferClicks++;
	}

	void RefillAction(){
		GameSessionInfo.resultsOfferClicks++;
		// Premium currency is spent first. Only a successful spend refills the fuel and hides the
		// refill offer group.
		if(PlayerData.TrySpendingCurrency(CurrencyType.Premium, GameData.instance.mechanic.fullRefillCost)) {
			AdditionalAnalyticsData.TotalRefillsBought++;
			PlayerData.RefillFuel();
			buttons.middleGroup.SetActive(false);
		} else {
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}

	void ExtendAction(){
		GameSessionInfo.resultsOfferClicks++;
		// An existing extension and being offline both lead to the no-network popup. After a
		// purchase, FuelTankExtendedCallback hides the middle button group.
		if(!PlayerData.FuelTankExtension && Device.IsConnected()) {
			StoreManager.Instance.PurchaseItem("ext_fuel");
		} else {
			PopupManager.CreateNoNetPopup();
		}
	}

	void CustomizeAction() {
		GameSessionInfo.resultsOfferClicks++;
		MenuControl.instance.GoBackTo(PaneType.Customize);
	}

	void UpgradeAction() {
		GameSessionInfo.resultsOfferClicks++;
		MenuControl.instance.GoBackTo(PaneType.Upgrades);
	}

	void SpecialPromoAction() {
		GameSessionInfo.resultsOfferClicks++;
		MenuControl.instance.GoBackTo(PaneType.CarShop);
	}

	void MechanicAction() {
		GameSessionInfo.resultsOfferClicks++;
		MenuControl.instance.GoBackTo(PaneType.Mechanic);
	}

	void IAPAction() {
		GameSessionInfo.resultsOfferIAPClicked = true;
		if(Device.IsConnected())
			StoreManager.Instance.PurchaseItem(buttons.currentIAPId);
		else
			PopupManager.CreateNoNetPopup();
	}

	/// <summary>
	/// Besides going back, clears the multiplayer race flag and reloads ranking opponents when
	/// multiplayer is available.
	/// </summary>
	void GoNext() {
		MenuControl.instance.GoBack();
		if(MultiplayerController.CanUseMultiplayer()) {
			MultiplayerController.IsInMultiplayerRace = false;
			MultiplayerController.instance.SetRankingOpponents();
		}
	}

	void NextAction() {
		GoNext();
	}

	void InterstitialAdClosed() {
		GoNext();
	}

	void FuelTankExtendedCallback() {
		buttons.middleGroup.SetActive(false);
	}

	/// <summary>
	/// Unsubscribes again in case the pane is destroyed without WillHide having run.
	/// </summary>
	public override void WillDestroy() {
		base.WillDestroy();
		PlayerData.FuelTankExtendedEvent -= FuelTankExtendedCallback;
	}
}
