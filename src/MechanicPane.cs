/*
 * Runs the mechanic menu pane in one of two modes, chosen by SetMode before Refresh. Race mode
 * shows the remaining mechanic races or, once they run out, the boost offers. Fuel mode shows
 * refill, tank upgrade, unlimited tank and free-fuel social options. Buying a boost takes two
 * steps: TryBuyingMechanic stores the chosen index and price in fields and opens a confirm popup,
 * and the popup's BuyMechanic callback reads those fields to charge and grant races. WillShow
 * subscribes to player-data and store events; WillHide and WillDestroy remove those subscriptions.
 */
using UnityEngine;

public class MechanicPane : Pane
{
	public GameObject mainGroup;
	public GameObject mechActiveGroup;
	public GameObject mechInactiveGroup;
	public TextMesh racesLeftDisplay;
	/// <summary>
	/// Refresh pairs button i with boosts[i], so the boosts array needs at least as many entries as
	/// there are buttons.
	/// </summary>
	public MechanicButton[] buttons;
	private MechanicData mechanicData;

	public GameObject fuelGroup;
	public GameObject freeFuelGroup;
	public GameObject upgradeTankButton;
	public GameObject freeFuelButton;
	public FuelCountdownDisplay fuelCountdownDisplay;

	private Mode currentMode;
	/// <summary>
	/// Written by TryBuyingMechanic and read by the popup callback BuyMechanic; together they carry
	/// the pending purchase between the two steps.
	/// </summary>
	private int selectedMechanicOption;
	private int currentOptionCost;

	public TextMesh refillCostDisplay;
	public DisableableMenuButton fullRefillButton;
	public DisableableMenuButton unlimitedTankButton;
	public TextMesh tankUpgradePriceDisplay;
	public TextMesh unlimitedFuelPriceDisplay;

	public SpriteRenderer twitterFuelIcon;
	public SpriteRenderer followFuelIcon;

	/// <summary>
	/// Set by FreeFuelAction and cleared by PrepareToHide. While set, Fuel mode shows the free-fuel
	/// group, and CanHide refuses to hide.
	/// </summary>
	private bool isFreeFuelChosen;

	public void SetMode(Mode mode)
	{
		this.currentMode = mode;
	}

	#region implemented abstract members of NamespacedMonoBehaviour

	public override void Init()
	{
		base.Init();

		// Cached for the action handlers; Refresh reads GameData.instance.mechanic directly
		// instead.
		mechanicData = GameData.instance.mechanic;
	}

	#endregion

	#region implemented abstract members of Pane

	public override void Refresh()
	{
		switch (currentMode)
		{
			case Mode.Race:
				fuelGroup.SetActive(false);
				// Zero or fewer remaining races counts as depleted and shows the offers instead of
				// the count.
				bool isDepleted = (int)PlayerData.MechanicRaces <= 0;
				mainGroup.SetActive(true);
				mechActiveGroup.SetActive(!isDepleted);
				mechInactiveGroup.SetActive(isDepleted);
				if (!isDepleted)
				{
					racesLeftDisplay.text = PlayerData.MechanicRaces.ToString();
				}
				else
				{
					MechanicHelpData[] helpDat = GameData.instance.mechanic.boosts;
					for (int i = 0; i < buttons.Length; i++)
					{
						buttons[i].SetData(helpDat[i]);
					}

					// During the Explained or Started tutorial steps the first offer is shown as
					// free, with the tutorial pointer on it. TryBuyingMechanic applies the same
					// rule to the price.
					if (TutorialManager.Instance.MechanicStep == MechanicTutorialStep.Explained || TutorialManager.Instance.MechanicStep == MechanicTutorialStep.Started)
					{
						buttons[0].SetFree(helpDat[0]);
						MenuTutorialItems.instance.mechanicBuy.SetActive(true);
					}
				}
				break;

			case Mode.Fuel:
			{
				// The social icons dim to alpha 0.15 when already used: followed, or tweeted
				// within the last 12 hours.
				if (isFreeFuelChosen)
				{
					if (!SocialMedia.instance.IsTwitterFollowed)
					{
						followFuelIcon.color = Color.white;
					}
					else
					{
						Color c = followFuelIcon.color;
						c.a = 0.15f;
						followFuelIcon.color = c;
					}

					fuelGroup.SetActive(false);
					freeFuelGroup.SetActive(true);

					if (SocialMedia.instance.GetHoursSinceLastTweet() > 12)
					{
						twitterFuelIcon.color = Color.white;
					}
					else
					{
						Color c = twitterFuelIcon.color;
						c.a = 0.15f;
						twitterFuelIcon.color = c;
					}
				}
				else
				{
					fuelGroup.SetActive(true);
					freeFuelGroup.SetActive(false);
				}

				mainGroup.SetActive(false);
				refillCostDisplay.text = GameData.instance.mechanic.fullRefillCost.ToString();
				fullRefillButton.SetEnabled(!PlayerData.IsFuelFull());
				unlimitedTankButton.SetEnabled(!PlayerData.UnlimitedFuel);
				upgradeTankButton.SetActive(!PlayerData.FuelTankExtension);

				// When fuel is full there is nothing to count down, so any pending timed Refresh
				// is cancelled.
				if (PlayerData.IsFuelFull())
				{
					fuelCountdownDisplay.SetActive(false);
					this.CancelInvoke(Refresh);
				}
				else
				{
					fuelCountdownDisplay.SetActive(FreeFuelTimer.Instance.NextRefillSeconds >= 0);
					fuelCountdownDisplay.Set(FreeFuelTimer.Instance.NextRefillSeconds, FreeFuelTimer.Instance.GetRefillTime());
					this.Reinvoke(Refresh, FreeFuelTimer.Instance.NextRefillSeconds + 1); // +1 to ensure refresh after instead of just before timer reaches 0
				}

				MenuTutorialItems.instance.mechanicBuy.SetActive(false);
			}
				break;
		}
	}

	#endregion

	private void TryBuyingMechanic(int index)
	{
		selectedMechanicOption = index;
		MechanicHelpData data = mechanicData.boosts[index];

		currentOptionCost = data.premiumCost;

		// The same tutorial condition as in Refresh makes the first offer cost zero.
		if (index == 0 && (TutorialManager.Instance.MechanicStep == MechanicTutorialStep.Explained ||
		    TutorialManager.Instance.MechanicStep == MechanicTutorialStep.Started))
		{
			currentOptionCost = 0;
		}

		// Affordability is checked before the popup, and TrySpendingCurrency checks it again on
		// confirmation.
		if (PlayerData.CanSpendCurrency(CurrencyType.Premium, currentOptionCost))
		{
			PopupManager.CreateBuyMechanicPopup(currentOptionCost, data.raceCount, BuyMechanic);

			// Counters rise when the confirm popup opens, not on payment. The free tutorial
			// purchase of the first offer is not counted.
			if (index == 0)
			{
				if (currentOptionCost != 0)
				{
					AdditionalAnalyticsData.TotalMechanicBoosts1Bought++;
				}
			}
			else if (index == 1)
			{
				AdditionalAnalyticsData.TotalMechanicBoosts2Bought++;
			}
			else if (index == 2)
			{
				AdditionalAnalyticsData.TotalMechanicBoosts3Bought++;
			}
		}
		else
		{
			PopupManager.CreateInsufficientGoldPopup("popup_mech_not_enough");
		}
	}

	private void BuyMechanic()
	{
		MechanicHelpData data = mechanicData.boosts[selectedMechanicOption];

		// Charges the price stored by TryBuyingMechanic, which is zero for the tutorial's free
		// offer.
		if(PlayerData.TrySpendingCurrency(CurrencyType.Premium, currentOptionCost))
		{
            // Compares the enum's int values: only steps strictly between Default and
            // FreeMechanicUsed complete the tutorial event and swap the pointer from buy to leave.
            if (selectedMechanicOption == 0 &&
			    (int)TutorialManager.Instance.MechanicStep < (int)MechanicTutorialStep.FreeMechanicUsed && (int)TutorialManager.Instance.MechanicStep > (int)MechanicTutorialStep.Default)
			{
				TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.FreeMechanicUsed);
				MenuTutorialItems.instance.mechanicBuy.SetActive(false);
				MenuTutorialItems.instance.mechanicLeave.SetActive(true);
			}

			// After the races are set, Refresh finds them above zero and switches to the active
			// group showing the count.
			PlayerData.SetMechanicRaces(data.raceCount);
			Refresh();
		}
		else
		{
			PopupManager.CreateInsufficientGoldPopup("popup_mech_not_enough");
		}
	}

	#region actions

	private void MechanicHelp1Action()
	{
		TryBuyingMechanic(0);
	}

	private void MechanicHelp2Action()
	{
		TryBuyingMechanic(1);
	}

	private void MechanicHelp3Action()
	{
		TryBuyingMechanic(2);
	}

	private void UpgradeTankSuccess()
	{
		// Hide pane will take back to this pane with whatever content is currently loaded, hence the refresh
		Refresh();
		MenuControl.instance.GoBack();
	}

	/// <summary>
	/// Raised through PlayerData.UnlimitedFuelBoughtEvent while the pane is shown; it refreshes
	/// before going back for the same reason as UpgradeTankSuccess.
	/// </summary>
	private void UnlimitedFuelBought()
	{
		Refresh();
		MenuControl.instance.GoBack();
	}


	/// <summary>
	/// Charges the configured premium refill cost, fills fuel, refreshes this pane and returns to
	/// the previous menu; if the balance is too low it shows a popup.
	/// </summary>
	private void FullRefillAction()
	{
		if (PlayerData.TrySpendingCurrency(CurrencyType.Premium, mechanicData.fullRefillCost))
		{
			AdditionalAnalyticsData.TotalRefillsBought++;
			PlayerData.RefillFuel();
			Refresh();

			MenuControl.instance.GoBack();
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}

	/// <summary>
	/// A store purchase needs a connection. On success, PlayerData raises FuelTankExtendedEvent,
	/// which WillShow wired to UpgradeTankSuccess.
	/// </summary>
	private void UpgradeTankAction()
	{
		if (Device.IsConnected())
		{
			StoreManager.Instance.PurchaseItem("ext_fuel");
		}
		else
		{
			PopupManager.CreateNoNetPopup();
		}
	}

	private void UnlimitedTankAction()
	{
		if (Device.IsConnected())
		{
			StoreManager.Instance.PurchaseItem("unlimited_fuel");
		}
		else
		{
			PopupManager.CreateNoNetPopup();
		}
	}

	private void FreeFuelAction()
	{
		isFreeFuelChosen = true;
		Refresh();
	}

	private void WatchAction()
	{
	}

	/// <summary>
	/// Blocks hiding while the free-fuel group is visible; PrepareToHide first switches back to the
	/// normal fuel view.
	/// </summary>
	public override bool CanHide()
	{
		return !freeFuelGroup.activeSelf;
	}

	public override void PrepareToHide()
	{
		if (isFreeFuelChosen)
		{
			isFreeFuelChosen = false;
			Refresh();
		}
	}
	private void BackAction()
	{
		MenuControl.instance.GoBack();
	}

	/// <summary>
	/// Refresh runs again after one second so the dimmed icon state reflects the new follow or
	/// tweet.
	/// </summary>
	public void FollowOnTwitter()
	{
		SocialMedia.instance.FollowOnTwitter();
		this.Reinvoke(Refresh, 1.0f);
	}

	public void Tweet()
	{
		SocialMedia.instance.TweetForFuel();
		this.Reinvoke(Refresh, 1.0f);
	}
	#endregion

	private void RefreshIAPPrices()
	{
		tankUpgradePriceDisplay.text = StoreManager.Instance.GetPriceStringFor("ext_fuel");
		unlimitedFuelPriceDisplay.text = StoreManager.Instance.GetPriceStringFor("unlimited_fuel");
	}

	#region WillShow and WillHide

	protected override void WillShow()
	{
		base.WillShow();

		PlayerData.FuelTankExtendedEvent += UpgradeTankSuccess;
		PlayerData.UnlimitedFuelBoughtEvent += UnlimitedFuelBought;

		// Subscribes only if the store is not ready yet. StoreInitialized then reloads the prices
		// and removes its own handler.
		if (!StoreManager.Instance.IsInitialized())
		{
			StoreManager.Initd += StoreInitialized;
		}

		RefreshIAPPrices();

		Refresh();
	}

	protected override void WillHide()
	{
		base.WillHide();

		// Removing a handler that was never added does nothing for a C# event, so this is done
		// without checking.
		StoreManager.Initd -= StoreInitialized;

		PlayerData.FuelTankExtendedEvent -= UpgradeTankSuccess;
		PlayerData.UnlimitedFuelBoughtEvent -= UnlimitedFuelBought;

		MenuTutorialItems.instance.mechanicLeave.SetActive(false);
	}

	#endregion

	private void StoreInitialized()
	{
		RefreshIAPPrices();
		StoreManager.Initd -= StoreInitialized;
	}

	/// <summary>
	/// Repeats the unsubscriptions so static events don't keep referring to a destroyed pane.
	/// </summary>
	public override void WillDestroy()
	{
		StoreManager.Initd -= StoreInitialized;
		PlayerData.FuelTankExtendedEvent -= UpgradeTankSuccess;
		PlayerData.UnlimitedFuelBoughtEvent -= UnlimitedFuelBought;
	}

	public enum Mode
	{
		Race,
		Fuel
	}
}
