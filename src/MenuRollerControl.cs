/*
 * Passes touches to RollerControl only for a press that began while menu input was enabled; drags
 * and releases of any other press are dropped.
 */
using UnityEngine;

public class MenuRollerControl : RollerControl {

	private bool pressed;

	public override void OnTouchDown() {
		if (MenuControl.InputEnabled) {
			base.OnTouchDown();
			pressed = true;
		}
	}

	public override void OnTouchDrag() {
		if (pressed) {
			base.OnTouchDrag();
		}
	}

	public override void OnTouchUp() {
		if (pressed) {
			base.OnTouchUp();
		}
		pressed = false;
	}
}
