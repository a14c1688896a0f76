/*
 * Shows one racer's summary: a progress arrow, a localized winner or loser label and a formatted
 * time.
 */
using UnityEngine;
using TMPro;
using MIVEFEN.Localization;

public class ResultsPlayerDisplay : MonoBehaviour {

	[SerializeField]
	public ResultsArrow arrow;
	[SerializeField]
	public TextMesh timeDisplay;
	[SerializeField]
	public TMLocalizedLabel resultDisplay;
	[SerializeField]
	public SpriteRenderer pic;

	/// <summary>
	/// time is in milliseconds, and won chooses the winner or loser localization key.
	/// </summary>
	public void Set(float progress, string name,  int time, bool won) {
		arrow.SetProgress(progress);
		resultDisplay.Refresh(won ? "results_winner" : "results_loser");
		timeDisplay.text = FormatHelper.FormatTimeMillis(time, true);
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}
}
