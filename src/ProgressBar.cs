/*
 * Scales the bar's x by progress clamped to 0–1, always relative to the scale captured on first
 * use. Repeated calls therefore do not compound, and -0.5 or 2 act as 0 or 1.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public Transform bar;

	private Vector3 initialScale;
	private bool initialized;

	public void Init()
	{
		if (!initialized)
		{
			initialScale = bar.localScale;
			initialized = true;
		}
	}

	public void Set(float progress)
	{
		Init();
		bar.localScale = new Vector3(initialScale.x * Mathf.Clamp01(progress), initialScale.y, initialScale.z);
	}
}
