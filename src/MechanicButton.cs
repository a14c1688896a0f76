/*
 * Shows one mechanic boost offer: a localized race count plus either its premium price with the
 * currency icon, or a localized free label with the icon hidden and the text moved to x 0.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class MechanicButton : MenuButton
{
	public TMLocalizedLabel raceCountDisplay;
	public TextMesh costDisplay;
	public SpriteRenderer icon;

	public void SetData(MechanicHelpData data)
	{
		raceCountDisplay.Refresh(raceCountDisplay.localizationId, new string[] { data.raceCount.ToString() });
		costDisplay.text = data.premiumCost.ToString();
		costDisplay.transform.SetLocalPositionX(27);
		icon.enabled = true;
	}

	public void SetFree(MechanicHelpData data)
	{
		raceCountDisplay.Refresh(raceCountDisplay.localizationId, new string[] { data.raceCount.ToString() });
		costDisplay.text = LocalizationManager.GetText("upgrades_free");
		costDisplay.transform.SetLocalPositionX(0);
		icon.enabled = false;
	}
}
