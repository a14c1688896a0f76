using UnityEngine;

// The arrow on a results progress line: placed between minX and maxX by the racer's progress.
public class ResultsArrow : MonoBehaviour
{
	public Transform arrow;
	public float minX;
	public float maxX;

	public void SetProgress(float progress)
	{
		(arrow ? arrow : transform).SetLocalPositionX(Mathf.Lerp(minX, maxX, progress));
	}
}
