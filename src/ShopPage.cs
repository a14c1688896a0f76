/*
 * Sets up the ShopItem children of one shop page, wires its optional roller and page indicators,
 * and forwards item clicks to ShopPane.
 */
using UnityEngine;
public class ShopPage : MonoBehaviour
{
	public ShopPane control;
	public ShopItem.Variant variant;
	public PagedHorizontalRoller roller;
	public SpriteRenderer[] pageIndicators;
	private ShopItem[] shopItems;
	public void InitItems(ShopData.Item[] itemData)
	{
		shopItems = GetComponentsInChildren<ShopItem>(includeInactive: true);
		// Pairs data with children by index, so there must be at least as many child ShopItems as
		// entries; extra children are left unset.
		for (int i = 0; i < itemData.Length; i++)
		{
			shopItems[i].Setup(this, itemData[i], roller);
		}
		if (roller)
		{
			roller.Init();
			roller.SetOnPageChange(OnPageChange);
			roller.MoveToEnd();
		}
	}
	public void RefreshIAPPrices()
	{
		ShopItem[] array = shopItems;
		foreach (ShopItem shopItem in array)
		{
			shopItem.RefreshIAPPrices();
		}
	}
	private void OnPageChange(int currentPage)
	{
		for (int i = 0; i < pageIndicators.Length; i++)
		{
			// Pages count from 1: page 1 lights indicator 0 yellow and the rest white.
			pageIndicators[i].color = ((i != currentPage - 1) ? Color.white : Color.yellow);
		}
	}
	public void ItemClicked(ShopItem item)
	{
		Debug.Log("ShopPage");
		control.ItemClicked(item);
	}
}
