/*
 * Garage pane for customizing the current player car through the shared main showcase. WillShow
 * prepares the showcase, activates it under this pane's name, enters PaintDecals and switches to
 * garage audio. WillHide restores the showcase car and audio and reports the CustomizeLeft
 * tutorial event. The showcase is released only once hiding finishes. A small State enum controls
 * the decals bar.
 */
using UnityEngine;

public class CustomizeCarPane : Pane
{
    CarShowcase Showcase { get { return MenuControl.instance.mainShowcase; } }

    public GameObject mainBar;
    public GameObject customizeBar;
    public GameObject decalsBar;
    public CustomizeDecalsWindow paintAndDecalsWindow;

    State currentState;

    enum State
    {
        Main,
        Customize,
        PaintDecals,
        Plate
    }

    #region Initialization
    public override void Init()
    {
        base.Init();

        // The decals window is wired here, before WillShow's SetForState(PaintDecals) asks it to
        // load the car.
        paintAndDecalsWindow.Init();
    }
    #endregion

    #region Showing/hiding
    protected override void WillShow()
    {
        base.WillShow();
        Showcase.SetForCustomize();
        Showcase.ShowCurrentPlayerCar();
        // HideFinished passes the same pane name with false to undo this.
        Showcase.SetActive(name, true);

        SetForState(State.PaintDecals);
        MenuAudio.instance.SwitchToGarage();
    }

    protected override void WillHide()
    {
        base.WillHide();
        MenuControl.instance.mainShowcase.ShowCurrentPlayerCar();
        MenuAudio.instance.SwitchFromGarage();
        TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.CustomizeLeft);
    }

    protected override void HideFinished()
    {
        base.HideFinished();
        Showcase.SetActive(name, false);
    }
    #endregion

    #region Navigation
    void SetForState(State state)
    {
        currentState = state;

        // Only PaintDecals shows the decals bar and reloads the decals window from the current
        // car; every other state hides the bar.
        switch (currentState)
        {
            case State.Main:
                decalsBar.SetActive(false);
                break;
            case State.Customize:
                decalsBar.SetActive(false);
                break;
            case State.PaintDecals:
                decalsBar.SetActive(true);
                paintAndDecalsWindow.LoadCurrentPlayerCar();
                break;
            case State.Plate:
                decalsBar.SetActive(false);
                break;
        }
    }

    public void GoBackFromPlate()
    {
        SetForState(State.Main);
    }

    public void GoBackFromPlate(string text)
    {
        // Saves the entered plate text on the current car before returning to Main.
        PlayerCar car = CarManager.Instance.CurrentPlayerCar;
        car.SetCustomPlateText(text);

        SetForState(State.Main);
    }
    #endregion

    #region Main actions
    void PaintDecalsAction()
    {
        SetForState(State.PaintDecals);
    }

    void ChoosePlateAction()
    {
        SetForState(State.Plate);
    }
    #endregion

    void NextAction()
    {
        MenuControl.instance.ShowPane(PaneType.Map);
    }
}
