/*
 * On touch-down, calls the method named methodToCall on control through Invoke with zero delay.
 */
using UnityEngine;

public class MultiTouchButton : MultiTouchable
{
	public MonoBehaviour control;

	public string methodToCall;

	public override void OnTouchDown(Vector2 touchPosition)
	{
		control.Invoke(methodToCall, 0f);
	}
}
