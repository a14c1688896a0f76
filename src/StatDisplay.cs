/*
 * Shows one stat as a number and a bar. The bar fill is Helper.ProgressWithinBounds of the value
 * within minValue..maxValue, which SetBounds sets. The two-argument Set is empty here and virtual,
 * so subclasses can override it.
 */
using UnityEngine;

public class StatDisplay : MonoBehaviour {
	public TextMesh valueDisplay;

	public int minValue;
	public int maxValue;

	public ColoredBar bar;

	public void Set(int currentValue) {
		valueDisplay.text = currentValue.ToString();
		SetBarProgress(Helper.ProgressWithinBounds(currentValue, minValue, maxValue));
	}

	public virtual void Set(int currentValue, int changeValue) {
	}

	public void SetBounds(int min, int max) {
		minValue = min;
		maxValue = max;
	}

	void SetBarProgress(float progress) {
		bar.Set(progress, 0, 0);
	}
}
