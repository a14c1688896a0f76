/*
 * Skip-delivery button: shows the premium cost of skipping and counts the remaining delivery time
 * down every frame.
 */
using UnityEngine;

public class DeliveryButtonGroup : MonoBehaviour
{
	public TextMesh costDisplay;
	public TextMesh timeDisplay;

	private float secondsLeft;
	private int shownSeconds = -1;

	public void SetDelivery(int skipCost, int seconds)
	{
		costDisplay.text = skipCost.ToString("n0", FormatHelper.numberFormatter);
		secondsLeft = seconds;
		shownSeconds = -1;
		RefreshTime();
	}

	void Update()
	{
		if (secondsLeft > 0f)
		{
			secondsLeft = Mathf.Max(secondsLeft - Time.deltaTime, 0f);
			RefreshTime();
		}
	}

	void RefreshTime()
	{
		int seconds = (int)System.Math.Ceiling(secondsLeft);
		if (seconds != shownSeconds)
		{
			shownSeconds = seconds;
			timeDisplay.text = FormatHelper.FormatSeconds(seconds);
		}
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
