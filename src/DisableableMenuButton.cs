/*
 * A menu button that can be switched off: its sprites fade to disabledAlpha and presses are
 * refused until it is enabled again.
 */
using UnityEngine;

public class DisableableMenuButton : MenuButton
{
	public SpriteRenderer[] renderers;
	public float disabledAlpha = 0.4f;

	private bool isEnabled = true;

	public void SetEnabled(bool on)
	{
		isEnabled = on;
		foreach (SpriteRenderer r in renderers)
		{
			r.SetSpriteAlpha(on ? 1f : disabledAlpha);
		}
	}

	protected override bool IsPressValid()
	{
		return isEnabled && base.IsPressValid();
	}
}
