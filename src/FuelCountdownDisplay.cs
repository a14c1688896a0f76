/*
 * Time until the next free fuel unit, counted down every frame, with a bar filling towards the
 * refill.
 */
using UnityEngine;

public class FuelCountdownDisplay : MonoBehaviour
{
	public TextMesh timeDisplay;
	public ProgressBar bar;

	/// <summary>
	/// Counted down locally each frame from the value given to Set.
	/// </summary>
	private float secondsLeft;
	private float refillSeconds;
	private int shownSeconds = -1;

	public void Set(int secondsToRefill, int refillTime)
	{
		// Negative input is clamped, so the display shows "0:00".
		secondsLeft = Mathf.Max(secondsToRefill, 0);
		refillSeconds = refillTime;
		shownSeconds = -1;
		Refresh();
	}

	void Update()
	{
		if (secondsLeft > 0f)
		{
			secondsLeft = Mathf.Max(secondsLeft - Time.deltaTime, 0f);
			Refresh();
		}
	}

	void Refresh()
	{
		// Rounding up keeps "0:01" until the last fraction is gone; the text and bar are rebuilt
		// only when the whole second changes.
		int seconds = (int)System.Math.Ceiling(secondsLeft);
		if (seconds != shownSeconds)
		{
			shownSeconds = seconds;
			timeDisplay.text = FormatHelper.FormatSeconds(seconds);
			if (bar && refillSeconds > 0f)
			{
				// Fills from empty at a full period to full at zero, e.g. 150 of 600 s left gives
				// 0.75.
				bar.Set(1f - secondsLeft / refillSeconds);
			}
		}
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
