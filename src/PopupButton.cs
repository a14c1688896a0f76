/*
 * Spawns a popup button prefab for a colour variant and forwards its touch-up to the owning popup
 * by index, with flash feedback on press and release and a click sound.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class PopupButton : Touchable {
	public enum Variant{
		Grey,
		Green,
		Orange
	}
	private const string GreyButtonPrefabPath = "Prefabs/Popups/Buttons/PopupButtonGrey";
	private const string GreenButtonPrefabPath = "Prefabs/Popups/Buttons/PopupButtonGreen";
	private const string OrangeButtonPrefabPath = "Prefabs/Popups/Buttons/PopupButtonOrange";

    private Popup control;
    public TMProLocalizedLabel label;
    private int buttonIndex;

	/// <summary>
	/// The path starts as the grey prefab, and each variant case replaces it with that variant's
	/// prefab path.
	/// </summary>
	public static PopupButton Create (Variant variant, Transform parent, Vector3 pos)
	{
		string path = GreyButtonPrefabPath;
		switch (variant) {
		case Variant.Grey:
			path = GreyButtonPrefabPath;
			break;
		case Variant.Green:
			path = GreenButtonPrefabPath;
			break;
		case Variant.Orange:
			path = OrangeButtonPrefabPath;
			break;
		}
		return CreationHelper.SpawnLocal<PopupButton> (path, parent, pos);
	}

    /// <summary>
    /// index selects which entry of the popup's buttonParams this button triggers.
    /// </summary>
    public void Init (Popup popup, int index) {
        control = popup;
        buttonIndex = index;
    }

    public void SetLabel (string id) {
        label.Refresh(id);
    }

    /// <summary>
    /// The press flash plays only when menu input is enabled.
    /// </summary>
    public override void OnTouchDown () {
        base.OnTouchDown();
        if(MenuControl.InputEnabled){
			MenuButtonFlash b2 = GetComponent<MenuButtonFlash> ();
			if (b2) {
				b2.OnPress ();
			}
        }
    }

    void Update () {
    }
    
    /// <summary>
    /// The release flash and the sound always play, but the popup action runs only when menu input
    /// is enabled.
    /// </summary>
    public override void OnTouchUp () {
        base.OnTouchUp();
		MenuButtonFlash b = GetComponent<MenuButtonFlash> ();
		if (b) {
			b.OnRelease ();
		}
		MenuAudio.instance.PlayButtonSound ();
        if(MenuControl.InputEnabled){
            control.ButtonAction( buttonIndex );
        }
    }
}
