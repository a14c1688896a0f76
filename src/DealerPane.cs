/*
 * Car dealer: lists the buyable cars of one tier in the main showcase with their stats and price.
 * The day's promoted car of a tier is sold at the promotion discount, and the special promotion
 * (opened through SetForSpecialPromo) sells its premium car at a discount plus a cash bonus. The
 * one-shot settings (a car, a tier or the special promotion) choose what WillShow opens on;
 * otherwise it opens on the player's highest unlocked tier.
 */
using System.Collections.Generic;
using UnityEngine;

public class DealerPane : Pane
{
	public CompactList tierFilterList;
	public OptionCycler carCycler;
	public StatDisplayGroup statDisplay;
	public PriceButtonGroup priceButtons;
	public SpecialPriceButtonGroup specialPriceButtons;
	public GameObject ownedGroup;
	public GameObject noCars;

	/// <summary>
	/// Buyable cars of currentTier in data order. currentCarIndex indexes this list and is 0 when
	/// it is empty.
	/// </summary>
	private CarData[] cars = new CarData[0];
	private int currentCarIndex;
	private int currentTier = 1;

	/// <summary>
	/// One-shot choices for the next WillShow, which reads them and then clears them.
	/// </summary>
	private string forcedCar;
	private int? forcedTier;
	private bool specialPromo;
	/// <summary>
	/// The special promotion's car while this pane shows it; WillHide reports it as ignored if it
	/// was not bought.
	/// </summary>
	private CarData specialPromoCar;

	CarShowcase Showcase { get { return MenuControl.instance.mainShowcase; } }

	/// <summary>
	/// Null when the tier has no buyable cars, a case ShowCurrentCar handles.
	/// </summary>
	CarData CurrentCar { get { return cars.Length > 0 ? cars[currentCarIndex] : null; } }

	public override void Init()
	{
		base.Init();
		priceButtons.Init();
		carCycler.SetChangeAction(ChangeCar);
		tierFilterList.SetItemPressedAction(TierChanged);
	}

	public override void Refresh()
	{
		ShowCurrentCar();
	}

	public void EnteredFromMain()
	{
		forcedCar = null;
		forcedTier = null;
		specialPromo = false;
	}

	public void SetForSpecificCar(string carId)
	{
		forcedCar = carId;
	}

	public void SetForSpecificTier(int tier)
	{
		forcedTier = tier;
	}

	public void SetForSpecialPromo()
	{
		specialPromo = true;
	}

	protected override void WillShow()
	{
		base.WillShow();

		string carId = forcedCar;
		specialPromoCar = null;
		if (specialPromo)
		{
			// The special promotion overrides a forced car. When it has no car, carId becomes null
			// and no car is preselected, even if one was forced.
			carId = PromotionManager.Instance.GetCurrentSpecialPromoCar();
			if (carId != null)
			{
				specialPromoCar = CarManager.Instance.GetCar(carId);
				PromotionManager.Instance.ShownPromoCar();
			}
		}

		// Later choices win: a forced tier replaces the unlocked tier, and the chosen car's tier
		// replaces both. Example: forced tier 2 with a tier 3 promotion car opens tier 3.
		int tier = RaceManager.Instance.ClampedUnlockedTier;
		if (forcedTier != null)
		{
			tier = forcedTier.Value;
		}
		CarData car = string.IsNullOrEmpty(carId) ? null : CarManager.Instance.GetCar(carId);
		if (car != null)
		{
			tier = car.tier;
		}

		forcedCar = null;
		forcedTier = null;
		specialPromo = false;

		LoadCarsForTier(tier);
		if (car != null)
		{
			// A car missing from the buyable list gives index -1, so the pane falls back to the
			// first car of its tier.
			currentCarIndex = Mathf.Max(System.Array.IndexOf(cars, car), 0);
		}

		Showcase.SetForDealer();
		Showcase.SetActive(name, true);
		ShowCurrentCar();
	}

	protected override void WillHide()
	{
		base.WillHide();
		// Leaving without buying the promotion car counts as ignoring it.
		if (specialPromoCar != null)
		{
			if (!CarManager.Instance.IsCarOwned(specialPromoCar.id))
			{
				PromotionManager.Instance.SpecialCarIgnored(specialPromoCar);
			}
			specialPromoCar = null;
		}
		PromotionManager.Instance.IsViewingSpecialPromo = false;
		Menu.PlayerInfo.InfoBar.instance.ResetCar();
	}

	protected override void HideFinished()
	{
		base.HideFinished();
		// The showcase is released only once hiding has finished, so the car stays visible while
		// the pane hides.
		Showcase.SetActive(name, false);
	}

	private void LoadCarsForTier(int tier)
	{
		currentTier = tier;
		List<CarData> list = new List<CarData>(CarManager.Instance.GetCars((CarData c) => c.buyable && c.tier == tier));
		cars = list.ToArray();
		currentCarIndex = 0;
		noCars.SetActive(cars.Length == 0);
		tierFilterList.SetItemActive(tier.ToString());
	}

	private void TierChanged(string tierId)
	{
		LoadCarsForTier(int.Parse(tierId));
		ShowCurrentCar();
	}

	private void ChangeCar(int change)
	{
		currentCarIndex = Helper.ClampRepeat(currentCarIndex + change, 0, cars.Length - 1);
		ShowCurrentCar();
	}

	private void ShowCurrentCar()
	{
		CarData car = CurrentCar;
		if (car == null)
		{
			Showcase.ClearModel();
			carCycler.Set(string.Empty, false, false);
			statDisplay.SetActive(false);
			priceButtons.SetActive(false);
			specialPriceButtons.SetActive(false);
			ownedGroup.SetActive(false);
			return;
		}

		Showcase.ShowCar(car.id);
		// The cycler arrows are shown only when there is more than one car.
		carCycler.Set(car.displayName, cars.Length > 1, cars.Length > 1);
		Menu.PlayerInfo.InfoBar.instance.SetCar(car);

		statDisplay.SetActive(true);
		statDisplay.SetBoundsForTier(car.tier);
		statDisplay.Set(car.stats);
		statDisplay.SetRating(car.ratingBase);

		bool owned = CarManager.Instance.IsCarOwned(car.id);
		float discount = GetDiscount(car);
		ownedGroup.SetActive(owned);
		// An owned car shows only the owned group. Otherwise a positive discount picks the special
		// price buttons over the normal ones.
		priceButtons.SetActive(!owned && discount <= 0f);
		specialPriceButtons.SetActive(!owned && discount > 0f);
		if (owned)
		{
			return;
		}
		if (discount > 0f)
		{
			CurrencyType currency = GetCurrency(car);
			int bonus = car == specialPromoCar ? PromotionManager.Instance.GetCurrentSpecialPromoBonus() : 0;
			// The percent is the discount rounded, so 0.25 shows 25. The bonus applies only to the
			// special promotion car.
			specialPriceButtons.Set(GetBasePrice(car, currency), GetCost(car, currency), bonus, Mathf.RoundToInt(discount * 100f));
		}
		else
		{
			priceButtons.SetPrice(car.price);
		}
	}

	private float GetDiscount(CarData car)
	{
		// The special promotion's discount takes precedence over a normal promotion for the same
		// car.
		if (car == specialPromoCar)
		{
			return PromotionManager.Instance.GetCurrentSpecialPromoDiscount();
		}
		// A normal promotion applies only to the tier's promoted car and only when it has a cash
		// price. Its discount depends on the car's tier and the player's unlocked tier.
		if (car.price.HasCashPrice() && PromotionManager.Instance.GetNormalPromoCar(car.tier) == car.id)
		{
			return PromotionManager.Instance.GetNormalPromoDiscount(car.tier, RaceManager.Instance.UnlockedTier);
		}
		return 0f;
	}

	private CurrencyType GetCurrency(CarData car)
	{
		// Cars with a cash price sell for cash; all others sell for premium currency.
		return car.price.HasCashPrice() ? CurrencyType.Cash : CurrencyType.Premium;
	}

	private int GetBasePrice(CarData car, CurrencyType currency)
	{
		return currency == CurrencyType.Cash ? car.price.Cash : car.price.PremiumCurrency;
	}

	private int GetCost(CarData car, CurrencyType currency)
	{
		// Example: base 10000 with discount 0.2 costs 8000; without a discount the cost is the
		// base price.
		return Mathf.RoundToInt(GetBasePrice(car, currency) * (1f - GetDiscount(car)));
	}

	private void Buy(CurrencyType currency)
	{
		CarData car = CurrentCar;
		if (car == null || CarManager.Instance.IsCarOwned(car.id))
		{
			return;
		}
		int cost = GetCost(car, currency);
		// When the spend fails, nothing is bought or recorded and the insufficient-funds popup is
		// shown instead.
		if (!PlayerData.TrySpendingCurrency(currency, cost))
		{
			PopupManager.CreateInsufficientFundsPopup(currency);
			return;
		}
		// Only cash spending counts towards the car-cash achievement, so premium purchases pass 0.
		// The car becomes current and goes through normal delivery.
		CarManager.Instance.BuyCar(car.id, true, currency == CurrencyType.Cash ? cost : 0, false);
		PromotionManager.Instance.CarBought(car);
		PlayerData.AddExp(car.xpForBuying);
		// Experience is added before pending levels are awarded, so a level reached through this
		// purchase is handed out now.
		MenuControl.instance.AwardPendingLevels();
		MenuAudio.instance.PlayShopGratification();
		Menu.PlayerInfo.InfoBar.instance.ResetCar();
		// Redraws so that the pane switches to its owned state.
		ShowCurrentCar();
	}

	private void BuyAction()
	{
		if (CurrentCar != null)
		{
			Buy(GetCurrency(CurrentCar));
		}
	}

	private void BuyWithCashAction()
	{
		Buy(CurrencyType.Cash);
	}

	private void BuyWithPremiumAction()
	{
		Buy(CurrencyType.Premium);
	}
}
