/*
 * Keeps a UI element a fixed distance from the left or right edge of the visible UI area, whose
 * half-width is camSize * Device.UIRange. The position is floored to whole units so that
 * neighbouring elements do not end up a pixel apart.
 */
using UnityEngine;

public class UIFloatingElement : MonoBehaviour
{
	public bool anchorRight;
	public float edgeOffset;
	public float camSize = 384f;

	void Start()
	{
		AdjustPosition();
	}

	public void AdjustPosition()
	{
		float edge = camSize * Device.UIRange;
		float x = anchorRight ? edge - edgeOffset : -edge + edgeOffset;
		transform.SetLocalPositionX(Mathf.FloorToInt(x));
	}
}
