/*
 * Cash and premium buy buttons for a price. A price with only one currency shows that button
 * centred between the two slots; an empty price (a free item) shows the cash button with 0.
 */
using UnityEngine;

public class PriceButtonGroup : MonoBehaviour
{
	public GameObject cashButton;
	public TextMesh cashPriceDisplay;
	public GameObject premiumButton;
	public TextMesh premiumPriceDisplay;

	private Vector3 cashPos;
	private Vector3 premiumPos;
	private bool initialized;

	public void Init()
	{
		if (!initialized)
		{
			cashPos = cashButton.transform.localPosition;
			premiumPos = premiumButton.transform.localPosition;
			initialized = true;
		}
	}

	public void SetPrice(Price price)
	{
		Init();
		bool hasPremium = price.HasPremiumPrice();
		bool hasCash = price.HasCashPrice() || !hasPremium;
		cashButton.SetActive(hasCash);
		premiumButton.SetActive(hasPremium);
		cashPriceDisplay.text = price.Cash.ToString("n0", FormatHelper.numberFormatter);
		premiumPriceDisplay.text = price.PremiumCurrency.ToString("n0", FormatHelper.numberFormatter);

		Vector3 centre = (cashPos + premiumPos) / 2f;
		cashButton.transform.localPosition = hasPremium ? cashPos : centre;
		premiumButton.transform.localPosition = hasCash ? premiumPos : centre;
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
