/*
 * Menu pane that shows one upgrade type and stage for the player's current or forced car: its
 * picture, stat change, rating, stage label and price, delivery or fit buttons. SetUpgrade is the
 * single redraw path, and navigation, stage arrows, swipes, Refresh, purchases and tutorial steps
 * all end in it. WillShow loads the car and redraws unless SetFor prepared the view, and WillHide
 * drops the forced car. Buying runs CheckForBuyBlocks, then a confirmation popup, then a Confirmed
 * method that spends currency, records ownership and animates. Init must run first, since it
 * caches the arrow positions and picture scale that the animations return to.
 */
using System;
using DG.Tweening;
using MIVEFEN.Localization;
using UnityEngine;

public class UpgradePane : Pane
{
	public UpgradePane()
	{
		// Default cycle order for PrevUpgradeAction and NextUpgradeAction; as a public serialized
		// field, a value saved on the component replaces it.
		upgradeOrder = new[]
		{
			UpgradeType.Tires,
			UpgradeType.Nitro,
			UpgradeType.Intake,
			UpgradeType.Engine,
			UpgradeType.Gearbox,
			UpgradeType.Turbo,
			UpgradeType.Body
		};
	}

	public StatDisplayGroup statDisplay;
	public TextMesh upgradeNameDisplay;
	public TMLocalizedLabel upgradeDescDisplay;
	public Renderer pic;
	public OptionCycler stageDisplay;
	public PriceButtonGroup priceButtonGroup;
	public ToggleMenuButton fitButton;
	public DeliveryButtonGroup deliveryButtonGroup;
	public UpgradeButtonGroup buttonGroup;
	public GameObject deliveryPic;
	public GameObject noImportStamp;
	public UpgradeType[] upgradeOrder;

	private PlayerCar playerCar;
	private CarData playerCarData;
	private UpgradeType currentUpgradeType;
	private int currentUpgradeStage;
	private Upgrade currentUpgrade;
	/// <summary>
	/// Set by SetFor so the next WillShow keeps the chosen car and stage; WillShow clears it, so it
	/// lasts for one show.
	/// </summary>
	private bool autoSetDisabled;

	/// <summary>
	/// Limits the wheelspin warning to once per selection; SetUpgrade and the popup's No button
	/// reset it.
	/// </summary>
	private bool askedForWheelspin;

	private Vector3 initialPicScale;
	public Transform arrowLeft;
	public Transform arrowRight;
	private Vector3 initialLeftArrowPos;
	private Vector3 initialRightArrowPos;
	public AnimationCurve arrowCurve;
	private bool tutorialEnabled;

	public SpriteRenderer stageButtonUnderlay;

	private int playerUpgradeStage;

	public override void Init()
	{
		priceButtonGroup.Init();
		stageDisplay.SetChangeAction(StageChanged);

		initialLeftArrowPos = arrowLeft.localPosition;
		initialRightArrowPos = arrowRight.localPosition;

		initialPicScale = pic.transform.localScale;
	}

	protected override void WillShow()
	{
		base.WillShow();
		
		// Skipped after SetFor, so the stage it chose is not replaced by the highest available
		// one.
		if (!autoSetDisabled)
		{
			LoadPlayerCar();
			
			SetUpgrade(currentUpgradeType);
		}

		autoSetDisabled = false;
		
		MenuAudio.instance.SwitchToGarage();
	}

	private void LoadPlayerCar()
	{
		string carId;
		if (!string.IsNullOrEmpty(forcedCarId))
		{
			carId = forcedCarId;
		}
		else
		{
			carId = CarManager.Instance.CurrentPlayerCarId;
		}
		
		LoadPlayerCar(carId);
	}

	private void LoadPlayerCar(string id)
	{
		PlayerCar newCar = CarManager.Instance.GetPlayerCar(id);
		
		// Only a different car resets the stat bounds and the selection to Engine; reopening with
		// the same car keeps the last viewed type.
		if (playerCar != newCar)
		{
			playerCar = newCar;
			playerCarData = playerCar.Data;
			
			statDisplay.SetBoundsForTier(playerCarData.tier);
			
			currentUpgradeType = UpgradeType.Engine;
		}
	}

	protected override void ShowFinished()
	{
		base.ShowFinished();
		
		RefreshTutorial();
	}

	protected override void WillHide()
	{
		base.WillHide();
		
		MenuAudio.instance.SwitchFromGarage();
		MenuTutorialItems.instance.upgradeLeave.SetActive(false);

		ClearForcedCar();
	}

	#region Forced Car

	private string forcedCarId;
	public void SetForcedCar(string carId)
	{
		forcedCarId = carId;
	}

	public void ClearForcedCar()
	{
		forcedCarId = null;
	}

	#endregion

	// =====================================================

	public void SetFor(string carId, UpgradeType upgradeType, int level)
	{
		// A forced car id still takes precedence over this id inside LoadPlayerCar.
		CarManager.Instance.CurrentPlayerCarId = carId;
		LoadPlayerCar();
		
		SetUpgrade(upgradeType, level);

		autoSetDisabled = true;
	}

	public void SetUpgrade(UpgradeType upgradeType)
	{
		SetUpgrade(upgradeType, playerCar.GetMaxAvailableUpgradeStage(upgradeType));
	}
	
	/// <summary>
	/// Central redraw; the stage is used as given, and the arrow states set below are what bound
	/// StageChanged.
	/// </summary>
	private void SetUpgrade(UpgradeType upgradeType, int stage)
	{
		currentUpgradeType = upgradeType;
		currentUpgradeStage = stage;
		currentUpgrade = playerCarData.GetUpgrade(currentUpgradeType, currentUpgradeStage);

		// Drops a delivery-timer Refresh scheduled by an earlier view; the delivery branch below
		// schedules it again when needed.
		this.CancelInvoke(Refresh);

		// Finishes any running tween on the holder, such as RefreshAnimated's scale-up, so it ends
		// at its target before the children are swapped.
		DOTween.Complete(this.pic.transform, true);

		// The result includes the holder itself, which must survive.
		foreach (Transform child in pic.transform.GetComponentsInChildren<Transform>())
		{
			if (child != pic.transform)
			{
				Destroy(child.gameObject);
			}
		}
		
		//MENU SPRITE
		//--------------------------------------------------------
		
		GameObject img = Instantiate(MenuSprites.GetUpgradeGameObject(currentUpgradeType, Mathf.Min(stage, playerCar.GetMaxOwnedStage(currentUpgradeType, true))));

		// The picture uses stage min(viewed, GetMaxOwnedStage(type, true)), so viewing stage 3
		// with a maximum of 1 shows the stage 1 picture.
		img.transform.parent = pic.transform;
		img.transform.localPosition = Vector3.zero;


		//STATS
		//--------------------------------------------------------

			//Get difference in stat delta
		StatGroup difference = playerCarData.GetDifferenceBetweenUpgrades(currentUpgradeType, playerCar.GetUsedUpgradeStage(currentUpgradeType), currentUpgradeStage);
		// The delta runs from the fitted (used) stage to the viewed one, so viewing the fitted
		// stage shows no change.
		statDisplay.Set(playerCar.GetCurrentStats(), difference);

		int oldRating = playerCar.GetRating(currentUpgradeType, playerCar.GetUsedUpgradeStage(currentUpgradeType));
		int newRating = playerCar.GetRating(currentUpgradeType, currentUpgradeStage);

		if (oldRating != newRating)
		{
			//Assume we are upgrading
			statDisplay.SetRating(oldRating, newRating);
		}
		else
		{
			//Assume we are browsing
			statDisplay.SetRating(newRating);
		}


		//STAGES
		//--------------------------------------------------------

		string stageText = currentUpgradeStage != 0 ? LocalizationManager.GetText("upgrade_stage", new[] {currentUpgradeStage.ToString()}) : LocalizationManager.GetText("upgrade_stage_stock");
		
		// True when the viewed stage is the highest owned one and is still being delivered; it
		// blocks the right arrow and selects the delivery buttons.
		bool showBuyArrow = playerCar.IsUpgradeBeingDelivered(currentUpgradeType, currentUpgradeStage) && playerCar.GetMaxOwnedStage(currentUpgradeType, true) == currentUpgradeStage;
		// The right arrow appears only below stage 5, below the highest available stage and
		// outside delivery; with 3 available, stage 3 has no right arrow.
		bool canScrollRight = currentUpgradeStage < 5 && currentUpgradeStage < playerCar.GetMaxAvailableUpgradeStage(currentUpgradeType) && !showBuyArrow;
		
		// The left arrow appears only for upgradable cars above stage 0, which uses the stock
		// label.
		stageDisplay.Set(stageText, playerCarData.upgradable && currentUpgradeStage > 0, canScrollRight);

		//BUTTONS
		//--------------------------------------------------------


		//If the car has bought this upgrade
		//------------------------------------
		if (playerCar.GetMaxOwnedStage(currentUpgradeType, true) >= currentUpgradeStage)
		{
			priceButtonGroup.SetActive(false);

			//SHOW DELIVERY BUTTON GROUP
			//--------------
			if (showBuyArrow)
			{
				int totalSeconds = playerCar.UpgradeDeliverySeconds(currentUpgradeType, currentUpgradeStage);

				deliveryButtonGroup.SetActive(true);
				deliveryButtonGroup.SetDelivery(currentUpgrade.deliverySkipCost, totalSeconds);

				// Redraws totalSeconds + 1 seconds later, for example after 31 s for 30, so the
				// view updates once the delivery time has passed.
				this.Reinvoke(Refresh, totalSeconds + 1);
				fitButton.Set(false, false);
			}
			//SHOW FIT BUTTON
			//----------------
			else
			{
				deliveryButtonGroup.SetActive(false);

				bool greenButton = playerCar.GetUsedUpgradeStage(currentUpgradeType) != currentUpgradeStage;

				fitButton.Set(true, greenButton);
			}
		}
		//If the car has not bought this upgrade
		//------------
		else
		{
			fitButton.Set(false, false);
			deliveryButtonGroup.SetActive(false);

			priceButtonGroup.SetActive(true);

			// The free tutorial engine shows an empty Price, matching the zero price that the buy
			// actions use.
			if (IsUpgradeFree())
			{
				priceButtonGroup.SetPrice(new Price());
			}
			else
			{
				priceButtonGroup.SetPrice(currentUpgrade.price);
			}
		}

		//DELIVERY PIC
		//--------------------------------------------------------

		//MAIL BOX PIC
		bool isDeliveryUpgrade = currentUpgrade.HasDelivery();
		deliveryPic.SetActive(isDeliveryUpgrade);
		noImportStamp.SetActive(isDeliveryUpgrade);

		//NAME/DESC
		//--------------------------------------------------------

		upgradeNameDisplay.text = GetUpgradeName(currentUpgradeType);
		upgradeDescDisplay.Refresh(currentUpgrade.description);

		Menu.PlayerInfo.InfoBar.instance.ResetCar();

		buttonGroup.SetUpgradeActive(currentUpgradeType);

		ResetWheelspinAsking();


		// For the tutorial's earliest steps, RefreshTutorial calls Refresh, which comes back here;
		// this ends only once TutorialEventCompleted moves the step past those steps.
		RefreshTutorial();
	}

	private string GetUpgradeName(UpgradeType type)
	{
		string langKey = "upgrade_name_engine";
		switch (type)
		{
			case UpgradeType.Engine:
				langKey = "upgrade_name_engine";
				break;
			case UpgradeType.Turbo:
				langKey = "upgrade_name_turbo";
				break;
			case UpgradeType.Intake:
				langKey = "upgrade_name_intake";
				break;
			case UpgradeType.Nitro:
				langKey = "upgrade_name_nitro";
				break;
			case UpgradeType.Body:
				langKey = "upgrade_name_body";
				break;
			case UpgradeType.Tires:
				langKey = "upgrade_name_tires";
				break;
			case UpgradeType.Gearbox:
				langKey = "upgrade_name_gearbox";
				break;
		}

		return LocalizationManager.GetText(langKey);
	}

	public override void Refresh()
	{
		base.Refresh();

		// Keeps the shown stage, unlike SetUpgrade(type), which jumps to the highest available
		// stage.
		SetUpgrade(currentUpgradeType, currentUpgradeStage);
	}

	private void RefreshAnimated()
	{
		GameObject shownPic = null;

		foreach (Transform child in pic.transform.GetComponentsInChildren<Transform>())
		{
			if (child != pic.transform && child.GetComponent<Renderer>() != null)
			{
				shownPic = child.gameObject;
			}
		}

		// Copied before SetUpgrade destroys the old picture, so the copy can fade out over the new
		// one.
		GameObject picCopy = Instantiate(shownPic);

		// Redraws at the highest available stage for the type, not at currentUpgradeStage.
		SetUpgrade(currentUpgradeType);

		Transform picCopyTransform = picCopy.transform;
		Transform picTransform = pic.transform;

		picCopyTransform.parent = picTransform.parent;
		picCopyTransform.localPosition = picTransform.localPosition;

		Renderer picCopyRenderer = picCopy.GetComponent<Renderer>();

		// The copy grows to 1.4 times its scale over 1 s while fading from alpha 1 to 0 in 0.5 s,
		// and it is destroyed when the fade ends if it still exists.
		picCopyTransform.DOScale(picCopyTransform.localScale * 1.4f, 1.0f);

		DOTween.To(x => picCopyRenderer.SetMaterialAlpha(x), 1, 0, 0.5f).OnComplete(() =>
		{
			if (picCopy)
			{
				Destroy(picCopy);
			}
		});

		// SetUpgrade has already completed any earlier scale tween, so the holder shrinks from
		// full scale to 30% and grows back to initialPicScale over 1 s.
		picTransform.localScale *= 0.3f;
		picTransform.DOScale(initialPicScale, 1.0f);

		// Destroy is deferred to the end of the frame, so the old picture is still listed; the
		// newly parented one comes last and is the one the loop keeps.
		foreach (Transform child in pic.transform.GetComponentsInChildren<Transform>())
		{
			if (child != pic.transform && child.GetComponent<Renderer>() != null)
			{
				shownPic = child.gameObject;
			}
		}

		// The new picture fades in over 0.5 s, then after a 0.8 s delay its material's _Progress
		// runs from -0.5 to 0.5.
		DOTween.To(x => shownPic.GetComponent<Renderer>().SetMaterialAlpha(x), 0, 1, 0.5f);
		DOTween.To(x => shownPic.GetComponent<Renderer>().material.SetFloat("_Progress", x), -0.5f, 0.5f, 0.5f).SetDelay(0.8f);

		DOTween.To(ArrowsAnimation, 0, 1, 1f);

		ShineStageButton();
	}



	// ==============================================

	#region Tutorial

	private void RefreshTutorial()
	{
		UpgradeTutorialStep step = TutorialManager.Instance.UpgradeStep;

		if (step == UpgradeTutorialStep.None || step == UpgradeTutorialStep.NotStartedCompat || step == UpgradeTutorialStep.Started)
		{
			TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.UpgradesEntered);
			Refresh();
		}
		else if (step == UpgradeTutorialStep.Explained)
		{
			MenuTutorialItems.instance.upgradeChange.SetActive(true);
		}
		else if (step == UpgradeTutorialStep.Changed)
		{
			MenuTutorialItems.instance.upgradeChange.SetActive(false);

			MenuTutorialItems.instance.upgradeBuy.SetActive(IsUpgradeFree());
			MenuTutorialItems.instance.upgradeEngine.SetActive(!IsUpgradeFree());
		}
		else if (step == UpgradeTutorialStep.Upgraded)
		{
			MenuTutorialItems.instance.upgradeBuy.SetActive(false);
			MenuTutorialItems.instance.upgradeLeave.SetActive(true);
			MenuTutorialItems.instance.upgradeChange.SetActive(false);
		}
		else if (step == UpgradeTutorialStep.Finished)
		{
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
	}

	#endregion



	// ======================================

	// ANIMS

	private void ArrowsAnimation(float progress)
	{
		// The curve maps progress to a blend: 0 leaves both arrows at their cached positions and 1
		// moves each 50 units inward (left +x, right -x), so at 0.5 each has moved 25.
		float curveEval = arrowCurve.Evaluate(progress);
		
		Vector3 leftPos = initialLeftArrowPos;
		leftPos.x += 50;
		arrowLeft.localPosition = Vector3.Lerp(initialLeftArrowPos, leftPos, curveEval);

		Vector3 rightPos = initialRightArrowPos;
		rightPos.x -= 50;
		arrowRight.localPosition = Vector3.Lerp(initialRightArrowPos, rightPos, curveEval);
	}

	private void ShineStageButton()
	{
		// Reading .material gives this renderer its own material instance, so only this underlay's
		// _Progress runs from 0 to 1 over 0.4 s.
		Material underlayMat = stageButtonUnderlay.material;
		DOTween.To(x => underlayMat.SetFloat("_Progress", x), 0, 1, 0.4f);
	}



	// ======================================

	// ACTIONS

	public void StageChanged(int change)
	{
		SetUpgrade(this.currentUpgradeType, this.currentUpgradeStage + change);
	}

	public void BuyWithCashConfirmed(int price)
	{
		// Spending is attempted again at confirmation; if it fails, only the insufficient-funds
		// popup appears.
		bool canBuy = PlayerData.TrySpendingCurrency(CurrencyType.Cash, price);

		if (canBuy)
		{
			int oldRating = playerCar.GetRating();
			playerCar.SetOwnedUpgradeStage(this.currentUpgradeType, this.currentUpgradeStage, false);

			bool isMaxStage = this.currentUpgradeStage == 5;

			if (IsUpgradeFree())
			{
				TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.UpgradeBought);
			}

			// Upgrades with a delivery open the delivery window, with SkipDelivery as its callback
			// and a copy of the stage picture, and redraw without the purchase animation.
			if (this.currentUpgrade.HasDelivery())
			{
				DeliveryWindow.instance.SetDeliveryConfirmation(this.currentUpgrade.deliveryDelay, this.currentUpgrade.deliverySkipCost, SkipDelivery);

				GameObject upgradeImg = Instantiate(MenuSprites.GetUpgradeGameObject(currentUpgradeType, currentUpgradeStage));

				DeliveryWindow.instance.SetGameObject(upgradeImg);
				DeliveryWindow.instance.Show();
				
				CarManager.Instance.RefreshPendingDeliveries();

				SetUpgrade(currentUpgradeType);
			}
			else
			{
				// At stage 5 there is no next stage, so only the old and new ratings are animated;
				// otherwise the rating at the following stage is passed too.
				if(isMaxStage)
				{
					statDisplay.SetRatingAnimated(oldRating, playerCar.GetRating());
				}
				else
				{
					statDisplay.SetRatingAnimated(oldRating, playerCar.GetRating(), playerCar.GetRating(currentUpgradeType, currentUpgradeStage + 1));
				}
				
				RefreshAnimated();
			}

			PlayerData.AddExp(this.currentUpgrade.xp);
			MenuControl.instance.AwardPendingLevels();

			AchievementManager.Instance.UpgradeCashSpent(price);
			MenuAudio.instance.PlayShopGratification();
			ProfileData.AddUpgradeCashSpent(price);

			CarManager.Instance.MarkPlayerCarUpgraded();
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Cash);
		}
	}

	public void BuyWithPremiumConfirmed(int price)
	{
		bool canBuy = PlayerData.TrySpendingCurrency(CurrencyType.Premium, price);

		if (canBuy)
		{
			int oldRating = playerCar.GetRating();
			// Premium purchases pass true as the last argument and have no delivery branch, so
			// they always animate at once.
			playerCar.SetOwnedUpgradeStage(this.currentUpgradeType, this.currentUpgradeStage, true);
			
			bool isMaxStage = this.currentUpgradeStage == 5;
			
			if(isMaxStage)
			{
				statDisplay.SetRatingAnimated(oldRating, playerCar.GetRating());
			}
			else
			{
				statDisplay.SetRatingAnimated(oldRating, playerCar.GetRating(), playerCar.GetRating(currentUpgradeType, currentUpgradeStage + 1));
			}

			RefreshAnimated();

			PlayerData.AddExp(this.currentUpgrade.xp);
			MenuControl.instance.AwardPendingLevels();
			MenuAudio.instance.PlayShopGratification();
			ProfileData.AddUpgradePremiumSpent(price);

			CarManager.Instance.MarkPlayerCarUpgraded();
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}

	public void SkipDelivery()
	{
		// Does not charge; SkipDeliveryAction spends the skip cost first, and the delivery window
		// receives this method as its callback. Fitting comes before the pending-delivery refresh
		// and the animated redraw.
		playerCar.SkipUpgradeDelivery(currentUpgradeType);
		FitAction();

		CarManager.Instance.RefreshPendingDeliveries();

		RefreshAnimated();
	}

	private void ResetWheelspinAsking()
	{
		askedForWheelspin = false;
	}

	public void PrevUpgradeAction()
	{
		TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.UpgradeChanged);

		// A type missing from upgradeOrder gives IndexOf -1, which steps to -2 and wraps to the
		// last entry, as index 0 does.
		int index = Array.IndexOf(upgradeOrder, currentUpgradeType);

		index -= 1;
		if (index < 0)
		{
			index = upgradeOrder.Length - 1;
		}

		SetUpgrade(upgradeOrder[index]);
	}

	public void NextUpgradeAction()
	{
		TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.UpgradeChanged);

		int index = Array.IndexOf(upgradeOrder, currentUpgradeType);

		index += 1;
		if (index >= upgradeOrder.Length)
		{
			index = 0;
		}

		SetUpgrade(upgradeOrder[index]);
	}

	private bool IsUpgradeFree()
	{
		UpgradeTutorialStep step = TutorialManager.Instance.UpgradeStep;

		return (currentUpgradeType == UpgradeType.Engine &&
		        (step == UpgradeTutorialStep.Changed || step == UpgradeTutorialStep.Explained));
	}


	private void BuyWithCashAction()
	{
		// Passing this method lets the warning's Buy button run it again; askedForWheelspin is
		// then set, so the second pass goes straight to the price check.
		if (CheckForBuyBlocks(BuyWithCashAction))
		{
			return;
		}
		
		// The price is captured here and charged unchanged by the confirm callback; it is 0 for
		// the free tutorial engine.
		int price = IsUpgradeFree() ? 0 : currentUpgrade.price.Cash;
		bool canBuy = PlayerData.CanSpendCurrency(CurrencyType.Cash, price);

		if (canBuy)
		{
			PopupManager.CreateBuyUpgradePopup(CurrencyType.Cash, price, ()=>BuyWithCashConfirmed(price));
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Cash);
		}
	}

	private void BuyWithPremiumAction()
	{
		if (CheckForBuyBlocks(BuyWithPremiumAction))
		{
			return;
		}
		
		int price = IsUpgradeFree() ? 0 : currentUpgrade.price.PremiumCurrency;
		bool canBuy = PlayerData.CanSpendCurrency(CurrencyType.Premium, price);

		if (canBuy)
		{
			PopupManager.CreateBuyUpgradePopup(CurrencyType.Premium, price, ()=>BuyWithPremiumConfirmed(price));
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}

	// return whether it has been blocked
	private bool CheckForBuyBlocks(Action confirmAction)
	{
		// Warns once per selection when buying Engine, Intake or Turbo while that type's highest
		// owned stage exceeds the tires' by more than one: engine 3 with tires 1 warns, engine 2
		// with tires 1 does not. It compares owned stages, not the stage being bought.
		if (!askedForWheelspin)
		{
			if ((currentUpgradeType == UpgradeType.Engine ||
			     currentUpgradeType == UpgradeType.Intake ||
			     currentUpgradeType == UpgradeType.Turbo) &&
			    playerCar.GetMaxOwnedStage(currentUpgradeType, true) - playerCar.GetMaxOwnedStage(UpgradeType.Tires, true) > 1)
			{
				askedForWheelspin = true;

				var p = PopupManager.GetCleanCharPopup();
				p.Init((Action) null);
				p.SetPic("agent");
				p.SetLabel("popup_are_you_sure");
				p.SetBody("popup_warning_wheelspin");
				// No resets the flag so the next buy attempt warns again; Buy runs confirmAction.
				p.SetButtons(
					new PopupButtonParams(PopupButton.Variant.Grey, ResetWheelspinAsking, true, "popup_no"),
					new PopupButtonParams(PopupButton.Variant.Orange, confirmAction, true, "popup_buy")
				);

				return true;
			}
		}

		return false;
	}

	private bool HasCarsForUnlockedTier()
	{
		return CarManager.Instance.GetPlayerCarCountForTier(RaceManager.Instance.ClampedUnlockedTier) > 0;
	}

	private void FitAction()
	{
		// Acts only when the viewed stage is not already fitted; the old rating is read before the
		// change so the animation starts from it.
		if (playerCar.GetUsedUpgradeStage(currentUpgradeType) != currentUpgradeStage)
		{
			int oldRating = playerCar.GetRating();
			playerCar.SetUsedUpgradeStage(currentUpgradeType, currentUpgradeStage);
			statDisplay.SetRatingAnimated(oldRating, playerCar.GetRating());

			Refresh();
		}
	}

	private void SkipDeliveryAction()
	{
		if (PlayerData.TrySpendingCurrency(CurrencyType.Premium, currentUpgrade.deliverySkipCost))
		{
			SkipDelivery();
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}
}
