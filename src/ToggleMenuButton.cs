/*
 * A menu button that is either hidden or shown, and when shown is either on (green, pressable) or
 * off (grey, for example when the shown car or stage is already in use).
 */
using UnityEngine;

public class ToggleMenuButton : MenuButton
{
	public GameObject onGroup;
	public GameObject offGroup;

	private bool isOn;

	public void Set(bool shown, bool on)
	{
		isOn = on;
		SetActive(shown);
		onGroup.SetActive(on);
		offGroup.SetActive(!on);
	}

	protected override bool IsPressValid()
	{
		return isOn && base.IsPressValid();
	}
}
