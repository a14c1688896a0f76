/*
 * Acts as a map entry button that forwards presses to its owning MapTier. It also carries a type,
 * a label and a button component. The clickable and grayed-out state is kept here, and virtual
 * methods let derived items change how that state is shown.
 */
using System;
using MIVEFEN.Localization;
using UnityEngine;


public class MapItem : MonoBehaviour
{
	public enum Type
	{
		RaceInfluence,
		RaceBoss,
		RaceZone,
		RaceModified,
		RaceDaily,
		RaceLimited,
        RaceMaster,
		Mechanic,
		Versus
	}

    MapTier control;

    public Type type;
    public TMProLocalizedLabel nameDisplay;
    public MenuButton menuButton;

    public bool buttonEnabled = true;

    protected bool grayedOut;

    public void SetControl(MapTier control)
    {
        // Must be set before any press, because ButtonAction calls control without a null check.
        this.control = control;
    }

    void ButtonAction()
    {
        // When the button is disabled, the press is ignored and neither the ad call nor
        // ItemPressed runs.
        if (buttonEnabled)
        {
            ADManager.ShowADOnAnyWhere();
            control.ItemPressed(this);
        }
    }

    public void SetRoller(Roller roller)
    {
        menuButton.roller = roller;
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public virtual void SetClickable(bool clickable)
    {
        buttonEnabled = clickable;
    }

    public virtual void SetGrayedOut(bool grayedOut)
    {
        this.grayedOut = grayedOut;
    }

    public virtual void Refresh(){}
}
