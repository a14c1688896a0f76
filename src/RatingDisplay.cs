/*
 * Shows a car rating, optionally with the change to a new rating. SetAnimated counts the value up
 * or down; a Set made while it runs is kept and shown when the count ends.
 */
using UnityEngine;
using DG.Tweening;

public class RatingDisplay : MonoBehaviour
{
	public TextMesh valueDisplay;
	public GameObject changeGroup;
	public TextMesh changeDisplay;
	public float animDuration = 1f;
	private Color improvementColor = new Color(0.55f, 0.68f, 0.40f);
	private Color regressionColor = new Color(0.91f, 0.34f, 0.25f);

	/// <summary>
	/// The values the display settles on when a running count ends; Set writes here too, so a later
	/// value wins over the count's own target.
	/// </summary>
	private int pendingRating;
	private int pendingNewRating;
	private Tweener tweener;

	public void Set(int rating)
	{
		Set(rating, rating);
	}

	/// <summary>
	/// While a count runs only the pending values change, so the number keeps counting and the new
	/// values appear when it ends.
	/// </summary>
	public void Set(int rating, int newRating)
	{
		pendingRating = rating;
		pendingNewRating = newRating;
		if (tweener == null)
		{
			Show(rating, newRating);
		}
	}

	public void SetAnimated(int ratingFrom, int ratingTo)
	{
		SetAnimated(ratingFrom, ratingTo, ratingTo);
	}

	/// <summary>
	/// Killing the running count keeps its OnComplete from firing, so only the newest target is
	/// shown; the count starts with no change shown, as rating and new rating are both ratingFrom.
	/// </summary>
	public void SetAnimated(int ratingFrom, int ratingTo, int ratingNew)
	{
		if (tweener != null)
		{
			tweener.Kill();
		}
		pendingRating = ratingTo;
		pendingNewRating = ratingNew;
		Show(ratingFrom, ratingFrom);
		tweener = DOTween.To(x => valueDisplay.text = Mathf.RoundToInt(x).ToString(), ratingFrom, ratingTo, animDuration)
			.OnComplete(AnimationFinished);
	}

	void AnimationFinished()
	{
		tweener = null;
		Show(pendingRating, pendingNewRating);
	}

	void Show(int rating, int newRating)
	{
		valueDisplay.text = rating.ToString();
		// Example: rating 120 and new rating 105 give change -15, shown as "-15" in the regression
		// color.
		int change = newRating - rating;
		changeGroup.SetActive(change != 0);
		if (change != 0)
		{
			changeDisplay.text = (change > 0 ? "+" : "-") + Mathf.Abs(change);
			changeDisplay.color = change > 0 ? improvementColor : regressionColor;
		}
	}

	/// <summary>
	/// Disabling ends a count at once and shows its final values, so the display is not left
	/// mid-count.
	/// </summary>
	void OnDisable()
	{
		if (tweener != null)
		{
			tweener.Kill();
			AnimationFinished();
		}
	}
}
