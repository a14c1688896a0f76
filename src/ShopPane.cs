/*
 * In-app shop with one page of currency packs per currency (gold, cash, versus). Tabs call the
 * page actions by name; ForceWindow opens the page of a currency. A pack tap starts its purchase
 * through StoreManager.
 */
using System;
using UnityEngine;

public class ShopPane : Pane
{
	public ShopPage[] pages;

	/// <summary>
	/// Kept between shows, so the shop reopens on the last page viewed; Gold until another page is
	/// chosen.
	/// </summary>
	private ShopItem.Variant currentVariant = ShopItem.Variant.Gold;

	/// <summary>
	/// Each page gets the normal shop items of its currency, sorted by their order field from low
	/// to high.
	/// </summary>
	public override void Init()
	{
		base.Init();
		foreach (ShopPage page in pages)
		{
			ShopData.Item[] items = GameData.instance.shopData.GetNormalItemsByType(GetCurrency(page.variant));
			Array.Sort(items, (a, b) => a.order.CompareTo(b.order));
			page.InitItems(items);
		}
	}

	protected override void WillShow()
	{
		base.WillShow();
		// If the store is not ready yet, the prices are refreshed a second time once it reports
		// initialization; that handler removes itself after one call.
		if (!StoreManager.Instance.IsInitialized())
		{
			StoreManager.Initd += StoreInitialized;
		}
		RefreshIAPPrices();
		ShowPage(currentVariant);
	}

	protected override void WillHide()
	{
		base.WillHide();
		// Unsubscribing on hide and on destroy keeps a closed pane from handling the store event;
		// removing a handler that is not subscribed does nothing.
		StoreManager.Initd -= StoreInitialized;
	}

	public override void WillDestroy()
	{
		base.WillDestroy();
		StoreManager.Initd -= StoreInitialized;
	}

	/// <summary>
	/// Currency types other than these three leave the current page unchanged.
	/// </summary>
	public void ForceWindow(CurrencyType currencyType)
	{
		switch (currencyType)
		{
			case CurrencyType.Premium:
				ShowPage(ShopItem.Variant.Gold);
				break;
			case CurrencyType.Cash:
				ShowPage(ShopItem.Variant.Cash);
				break;
			case CurrencyType.Versus:
				ShowPage(ShopItem.Variant.Versus);
				break;
		}
	}

	public void ItemClicked(ShopItem item)
	{
		StoreManager.Instance.PurchaseItem(item.itemId);
	}

	private void ShowPage(ShopItem.Variant variant)
	{
		currentVariant = variant;
		foreach (ShopPage page in pages)
		{
			page.gameObject.SetActive(page.variant == variant);
		}
	}

	/// <summary>
	/// Gold, and any variant not listed, maps to Premium, the reverse of ForceWindow's
	/// Premium-to-Gold case.
	/// </summary>
	private CurrencyType GetCurrency(ShopItem.Variant variant)
	{
		switch (variant)
		{
			case ShopItem.Variant.Cash:
				return CurrencyType.Cash;
			case ShopItem.Variant.Versus:
				return CurrencyType.Versus;
			default:
				return CurrencyType.Premium;
		}
	}

	private void RefreshIAPPrices()
	{
		foreach (ShopPage page in pages)
		{
			page.RefreshIAPPrices();
		}
	}

	private void StoreInitialized()
	{
		RefreshIAPPrices();
		StoreManager.Initd -= StoreInitialized;
	}

	private void GoldAction()
	{
		ShowPage(ShopItem.Variant.Gold);
	}

	private void CashAction()
	{
		ShowPage(ShopItem.Variant.Cash);
	}

	private void VersusAction()
	{
		ShowPage(ShopItem.Variant.Versus);
	}
}
