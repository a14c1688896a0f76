/*
 * A touch button whose underlay and glow sprites show the quality of the last gear shift,
 * switching between pressed and released sprite sets while touched.
 */
using UnityEngine;
public class ShiftButton : MultiTouchButton
{
	public bool pressable = true;
	public bool isPressed;
	public SpriteRenderer underlay;
	public Sprite[] pressedSprites;
	public Sprite[] releasedSprites;
	public SpriteRenderer glowUnderlay;
	public Sprite[] glowSprites;
	private int currentState;
	public void SetShift(Car.ShiftType shiftType)
	{
		// VeryEarly maps to sprite index 0, Early and Good share 1, Perfect is 2 and Late is 3;
		// any other value keeps the current index.
		switch (shiftType)
		{
		case Car.ShiftType.VeryEarly:
			SetState(0);
			break;
		case Car.ShiftType.Early:
		case Car.ShiftType.Good:
			SetState(1);
			break;
		case Car.ShiftType.Perfect:
			SetState(2);
			break;
		case Car.ShiftType.Late:
			SetState(3);
			break;
		}
	}
	private void Update()
	{
	}
	/// <summary>
	/// Each sprite array needs at least four entries for the indices SetShift uses.
	/// </summary>
	private void SetState(int state)
	{
		currentState = state;
		glowUnderlay.sprite = glowSprites[currentState];
		if (isPressed)
		{
			underlay.sprite = pressedSprites[currentState];
		}
		else
		{
			underlay.sprite = releasedSprites[currentState];
		}
	}
	public override void OnTouchDown(Vector2 position)
	{
		if (pressable)
		{
			ADManager.ShowADOnPlay();
			base.OnTouchDown(position);
			underlay.sprite = pressedSprites[currentState];
			isPressed = true;
		}
	}
	public override void OnTouchUp(Vector2 position)
	{
		if (pressable)
		{
			base.OnTouchUp(position);
			underlay.sprite = releasedSprites[currentState];
		}
		// Cleared even when not pressable, so later SetState calls pick the released sprite.
		isPressed = false;
	}
	public void SetActive(bool active)
	{
		base.gameObject.SetActive(active);
	}
}
