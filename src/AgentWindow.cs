/*
 * A single popup with a title, a body with format parameters and one button whose action the
 * caller supplies. Init stores the shared instance and hides the window. SetText and SetButton
 * fill it before it is shown.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class AgentWindow : Window, IEscapeBackable
{
	public static AgentWindow instance;

	public TMLocalizedLabel labelDisplay;
	public TMProLocalizedLabel bodyDisplay;

#region Buttons
	public System.Action buttonAction;
	public TMLocalizedLabel buttonLabelDisplay;
#endregion

	public void Init()
	{
		instance = this;
		Hide ();
	}

	public void SetText(string labelId, string bodyId, params string[] bodyParams)
	{
		labelDisplay.Refresh (labelId);
		bodyDisplay.Refresh (bodyId, bodyParams);
	}
	public void SetButton(string buttonLabelId, System.Action buttonAction)
	{
		buttonLabelDisplay.Refresh (buttonLabelId);
		this.buttonAction = buttonAction;
	}
	/// <summary>
	/// Registering only while visible keeps the Escape key from reaching a hidden window.
	/// </summary>
	public override void SetActive (bool active) 
	{
		base.SetActive (active);
		if (active) {
			EscapeButtonHandler.Register (this);
		} else {
			EscapeButtonHandler.Deregister (this);
		}
	}

	/// <summary>
	/// Hides before running the action, so the action can reopen this window with new content. The
	/// action stays set until SetButton replaces it.
	/// </summary>
	private void ButtonPressed()
	{
		Hide ();
		if (buttonAction != null) {
			buttonAction ();
		}
	}

	/// <summary>
	/// Escape only hides; the button action does not run.
	/// </summary>
	public void EscapeButtonAction()
	{
		Hide ();
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
