/*
 * Holds scene references to the tutorial's hint objects and its restart popup, including the
 * popup's localized label and button, for other code to show, hide or set.
 */
using UnityEngine;

public class RaceTutorialElements : MonoBehaviour
{
    public GameObject rev;
    public GameObject shift;
    public GameObject keepGreen;
    public GameObject perfectEssential;
    public GameObject tooFast;
    public GameObject tooFastTap;
    public GameObject gearShiftReminder;
    public GameObject shortTooFast;
    public GameObject shortTooLate;
    public GameObject nitro;
    public GameObject tutorialRestartPopup;
    public MIVEFEN.Localization.TMProLocalizedLabel tutorialPopupText;
    public MultiTouchButton tutorialPopupButton;
}
