/*
 * Base for touch receivers, with empty down, drag and up handlers. Unless overridden,
 * OnForceTouchUp reports a touch-up at Vector2.zero.
 */
using UnityEngine;

public abstract class MultiTouchable : MonoBehaviour
{
	public virtual void OnTouchDown(Vector2 position)
	{
	}

	public virtual void OnTouchDrag(Vector2 position)
	{
	}

	public virtual void OnTouchUp(Vector2 position)
	{
	}

	public virtual void OnForceTouchUp()
	{
		OnTouchUp(Vector2.zero);
	}
}
