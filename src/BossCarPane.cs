/*
 * Offers the car of a beaten tier's boss as an in-app purchase, shown in the special showcase.
 * Opening the pane marks the offer as shown; a completed purchase of it leaves the pane.
 */
using UnityEngine;

public class BossCarPane : Pane
{
	public TextMesh carNameDisplay;
	public TextMesh priceDisplay;
	public StatDisplayGroup statDisplay;

	private ShopData.BossCarShopItem bossItem;
	private CarData car;

	CarShowcase Showcase { get { return MenuControl.instance.specialShowcase; } }

	public void SetForBeatenTier(int tier)
	{
		bossItem = GameData.instance.shopData.GetBossCar(tier);
		car = bossItem == null ? null : CarManager.Instance.GetCar(bossItem.carId);
	}

	protected override void WillShow()
	{
		base.WillShow();
		PromotionManager.Instance.MarkBossCarShown();
		StoreManager.ItemPurchasedEvent += ItemPurchased;

		if (car == null)
		{
			return;
		}
		carNameDisplay.text = car.displayName;
		priceDisplay.text = StoreManager.Instance.GetPriceStringFor(bossItem.id);
		statDisplay.SetBoundsForTier(car.tier);
		statDisplay.Set(car.stats);
		statDisplay.SetRating(car.ratingBase);

		Showcase.SetForDealer();
		Showcase.SetActive(name, true);
		Showcase.ShowCar(car.id);
	}

	protected override void WillHide()
	{
		base.WillHide();
		StoreManager.ItemPurchasedEvent -= ItemPurchased;
		Showcase.SetActive(name, false);
	}

	public override void WillDestroy()
	{
		base.WillDestroy();
		StoreManager.ItemPurchasedEvent -= ItemPurchased;
	}

	private void ItemPurchased(string id, int amount)
	{
		if (bossItem != null && id == bossItem.id)
		{
			MenuControl.instance.GoBack();
		}
	}

	private void BuyAction()
	{
		if (bossItem != null)
		{
			StoreManager.Instance.PurchaseItem(bossItem.id);
		}
	}

	private void BackAction()
	{
		MenuControl.instance.GoBack();
	}
}
