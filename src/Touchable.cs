/*
 * Single-touch receiver: STouchSCamController raycasts a touch and calls the parameterless
 * handlers, which read Input.mousePosition themselves. As a MultiTouchable it also answers a
 * multi-touch router, whose positional calls end in the same handlers.
 */
using UnityEngine;

public abstract class Touchable : MultiTouchable
{
	public virtual void OnTouchDown()
	{
	}

	public virtual void OnTouchDrag()
	{
	}

	public virtual void OnTouchUp()
	{
	}

	public sealed override void OnTouchDown(Vector2 position)
	{
		OnTouchDown();
	}

	public sealed override void OnTouchDrag(Vector2 position)
	{
		OnTouchDrag();
	}

	public sealed override void OnTouchUp(Vector2 position)
	{
		OnTouchUp();
	}
}
