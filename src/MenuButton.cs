/*
 * A menu button that treats a touch as a click only under four conditions. The press must start
 * while menu input is enabled, must not drag beyond a screen-relative deadzone, and must be
 * released within 2.5 seconds. The tutorial must also not restrict its action. On press it
 * triggers ADManager calls chosen by the object's name, forwards press, drag and release to an
 * optional Roller, and flashes an optional MenuButtonFlash. A valid release plays the button sound
 * and invokes methodToCall on control.
 */
using System.Collections.Generic;
using UnityEngine;
using MIVEFEN;

public class MenuButton : Button {

	public Roller roller;

	private bool wasPressed;

	private float pressedTime;

	private bool hasLeftDeadzone;
	/// <summary>
	/// Measured in pixels until Awake, which turns it into a squared fraction of screen height.
	/// </summary>
	private float deadzoneLength = 100f;
	private Vector2 initialInput;
	/// <summary>
	/// -1 keeps the default of 100 pixels.
	/// </summary>
	public float deadzoneOverride = -1f;

	public string actionName;

	private static Dictionary<string, int> nb;

	private void Awake(){
		if (!Mathf.Approximately(deadzoneOverride, -1f)) {
			deadzoneLength = deadzoneOverride;
		}
		// For example, 100 px on a 1000 px tall screen gives 0.1, squared to 0.01, so OnTouchDrag
		// can compare it directly with a squared magnitude.
		deadzoneLength /= Screen.height;
		deadzoneLength *= deadzoneLength;
	}

	public override void OnTouchDown() {
		if (MenuControl.InputEnabled) {
			// Runs on every enabled press, chosen only by the game object's name, before any other
			// press handling.
			ShowAD (this.gameObject.name);
			if (roller != null) {
				roller.Pressed(Input.mousePosition);
			}
			initialInput = Input.mousePosition;
			pressedTime = Time.time;
			hasLeftDeadzone = false;
			MenuButtonFlash mbf = GetComponent<MenuButtonFlash>();
			if (mbf) {
				mbf.OnPress();
			}
			// clickブロック用
			wasPressed = true;
		}
	}

	void ShowAD(string ObjectName){
		switch (ObjectName) {
		case "button_upgrade_tank":
			ADManager.UpgradeTankAction ();
			break;
		case "ButtonFreeGold":
			ADManager.FreeGoldAction ();
			break;
		case "ButtonUnlimitedFuel":
			ADManager.UnlimitedFuelAction ();
			break;
		case "button_unlimited_fuel":
			ADManager.UnlimitedFuelAction ();
			break;
		case "Button":
			break;
		case "go_race":
			ADManager.ShowADOnStart ();
			break;
		case "ItemBar":
			ADManager.IAPAction ();
			break;
		case "GooglePlayServices":
			break;
		case "PopupButtonGrey":
			break;
		case "PopupButtonGreen":
			break;
		case "LuckCustomize":
			break;
		default:
			ADManager.ShowADOnAnyWhere ();
			break;
		}
	}

	public override void OnTouchDrag() {
		if (MenuControl.InputEnabled) {
			if (!hasLeftDeadzone) {
				var diff = (Vector2) Input.mousePosition - initialInput;
				// Each axis is divided by its own screen dimension, making the distance a fraction
				// of the screen rather than pixels.
				var diffProportional = new Vector2(diff.x / Screen.width, diff.y / Screen.height);
				if (Vector2.SqrMagnitude(diffProportional) > deadzoneLength) {
					hasLeftDeadzone = true;
				}
			}

			if (roller != null) {
				roller.Dragged(Input.mousePosition);
			}
		}
	}

	void Update(){
	}

	public override void OnTouchUp() {
		// A release without a matching enabled press does nothing, and the flag is cleared either
		// way.
		if (wasPressed) {
			if (IsPressValid()) {
				MenuAudio.instance.PlayButtonSound();
				if (!string.IsNullOrEmpty(methodToCall)) {
					// Calls the named method on control through Unity's Invoke with no delay.
					control.Invoke(methodToCall, 0f);
				}
			}
			if (roller != null) {
				roller.Released();
			}
			MenuButtonFlash mbf = GetComponent<MenuButtonFlash>();
			if (mbf) {
				mbf.OnRelease();
			}
		}
		wasPressed = false;
	}

	protected virtual bool IsPressValid() {
		bool actionPermitted = !TutorialManager.Instance.IsActionRestricted(actionName);
		// A press held too long is rejected even if the finger never moved; for example, a release
		// at pressedTime + 3 fails.
		return !hasLeftDeadzone && Time.time - pressedTime < 2.5f && actionPermitted;
	}

	public virtual void SetActive(bool active) {
		gameObject.SetActive(active);
	}
}
