/*
 * Fills a discount button with the old and new price, a discount number and a localized cash
 * bonus. The prices and bonus use the shared "n0" number formatter, and the discount is shown as a
 * plain integer.
 */
using System;
using UnityEngine;
using MIVEFEN.Localization;

public class SpecialPriceButtonGroup: MonoBehaviour {
	public TextMesh inactivePriceDisplay;
	public TextMesh activePriceDisplay;
	public TextMesh discountDisplay;
	public TMProFontLabel bonusDisplay;

	public void Set(int inactivePrice, int activePrice, int bonus, int discount) {
		inactivePriceDisplay.text = inactivePrice.ToString("n0", FormatHelper.numberFormatter);
		activePriceDisplay.text = activePrice.ToString("n0", FormatHelper.numberFormatter);
		// The localized template has "[cabl]" replaced with "[cash]", then the formatted bonus
		// goes into its first placeholder.
		bonusDisplay.SetLabelText(
			string.Format(LocalizationManager.GetText("dealer_promo_bonus")
				.Replace("[cabl]", "[cash]"), bonus.ToString("n0", FormatHelper.numberFormatter)));
		discountDisplay.text = discount.ToString();
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}
}
