/*
 * Fills one shop entry from a ShopData.Item: title, reward amount and icon for its currency, an
 * optional free bonus line and the store price. Clicks are forwarded to its ShopPage.
 */
using UnityEngine;
public class ShopItem : MonoBehaviour
{
	public enum Variant
	{
		Other,
		Gold,
		Cash,
		Versus
	}
	private ShopPage control;
	public MIVEFEN.Localization.TMLocalizedLabel labelDisplay;
	public TextMesh rewardDisplay;
	public SpriteRenderer rewardIcon;
	public TextMesh buttonLabel;
	public string itemId;
	public MIVEFEN.Localization.TMProFontLabel rewardDisplayNew;
	public GameObject freeGroup;
	public SpriteRenderer freeIcon;
	public MIVEFEN.Localization.TMProLocalizedLabel freeDisplay;
	public MenuButton button;
	public void Setup(ShopPage control, ShopData.Item item, Roller roller)
	{
		this.control = control;
		labelDisplay.Refresh(item.titleId);
		itemId = item.id;
		string empty = string.Empty;
		int num3;
		int num4;
		// Soft and Premium pick their own tag, amounts and icon; every other currency type falls
		// through to the versus values.
		if (item.type == CurrencyType.Soft)
		{
			empty = "[cash]";
			num3 = item.amount.Cash;
			num4 = item.freeAmount.Cash;
			rewardIcon.sprite = MenuSprites.Instance.GetCurrencySprite(MenuSprites.CurrencySpriteType.CashColor);
		}
		else if (item.type == CurrencyType.Premium)
		{
			empty = "[gowh]";
			num3 = item.amount.PremiumCurrency;
			num4 = item.freeAmount.PremiumCurrency;
			rewardIcon.sprite = MenuSprites.Instance.GetCurrencySprite(MenuSprites.CurrencySpriteType.PremiumColor);
		}
		else
		{
			empty = "[vswh]";
			num3 = item.amount.VersusCurrency;
			num4 = item.freeAmount.VersusCurrency;
			rewardIcon.sprite = MenuSprites.Instance.GetCurrencySprite(MenuSprites.CurrencySpriteType.VersusColor);
		}
		rewardDisplay.text = num3.ToString("n0", FormatHelper.numberFormatter);
		// Shorter amounts move the icon right: t = (9 - length) / 7, clamped by Lerp. A
		// 5-character text gives t = 4/7 and x ≈ -59.6. Nine or more characters pin it at -95, and
		// 2 or fewer at -33.
		rewardIcon.transform.SetLocalPositionX(Mathf.Lerp(-95f, -33f, (float)(9 - rewardDisplay.text.Length) / 7f));
		RefreshIAPPrices();
		// A zero free amount hides the bonus group; otherwise the localized text gets the currency
		// tag and the formatted amount.
		if (num4 == 0)
		{
			freeGroup.SetActive(false);
		}
		else
		{
			freeGroup.SetActive(true);
			freeDisplay.Refresh(freeDisplay.localizationId, new string[] { empty, num4.ToString("n0", FormatHelper.numberFormatter) });
		}
		button.roller = roller;
	}
	public void RefreshIAPPrices()
	{
		buttonLabel.text = MonoSingleton<StoreManager>.Instance.GetPriceStringFor(itemId);
	}
	public void ButtonAction()
	{
		Debug.Log("ShowItem");
		control.ItemClicked(this);
	}
}
