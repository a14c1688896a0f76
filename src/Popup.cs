/*
 * Shows a dialog whose body slides in while its background fades in. Buttons are either spawned in
 * a centred row (SetButtons) or taken from ones already in the buttons list (SetButtonDatas). Each
 * button reports its index to ButtonAction, which runs the matching action and closes the popup
 * when asked. Closing raises the static ClosedEvent and destroys the object. The escape key closes
 * the popup only if Init received a close action, and the popup stays registered with the escape
 * handler while it is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using MIVEFEN.Localization;

public class Popup : MonoBehaviour, IEscapeBackable  {
	/// <summary>
	/// Raised with the closing popup just before it is destroyed.
	/// </summary>
	public static event Action<Popup> ClosedEvent;
	
    public TMProLocalizedLabel labelDisplay;
    public TMProLocalizedLabel bodyDisplay;
    protected Action onCloseAction;
    /// <summary>
    /// Indexed by the button index each PopupButton received in Init.
    /// </summary>
    protected PopupButtonParams[] buttonParams;

    public List<PopupButton> buttons;
    private float buttonWidth = 300f;
    public Vector2 buttonPivot;
    /// <summary>
    /// Set before a closing button's action runs, so that the action can tell the popup is about to
    /// close.
    /// </summary>
    public bool willClose;
    private bool closeableViaButton;
    public Renderer background;
    public Transform bodyGroup;

    public void Init () {
        this.closeableViaButton = false;
        this.SetAnimated();
    }
    /// <summary>
    /// Makes the popup closeable by the escape key, which runs closeAction and then closes the
    /// popup.
    /// </summary>
    public void Init (Action closeAction) {
        onCloseAction = closeAction;
        this.closeableViaButton = true;
        this.SetAnimated();
    }

    /// <summary>
    /// Moves the body 500 units above its resting y, then tweens it back down over 0.2 s while the
    /// background fades from 0 to its original alpha. background must be assigned whenever
    /// bodyGroup is.
    /// </summary>
    public void SetAnimated(){
        if(bodyGroup){
			var bodyPos = bodyGroup.localPosition.y;
            bodyGroup.SetLocalPositionY(bodyPos + 500);
            bodyGroup.DOLocalMoveY(bodyPos, 0.2f).SetEase(Ease.OutSine);
			var alpha = background.material.color.a;
			background.SetMaterialAlpha(0);
			background.material.DOFade(alpha, 0.2f).SetEase(Ease.OutCubic);
        }
    }

    public void SetButtons (params PopupButtonParams[] buttonParams) {

        this.buttonParams = buttonParams;

        // Centres the row on buttonPivot.x: three buttons give startX = -300 and positions -300, 0
        // and 300 around the pivot; a single button sits on the pivot.
        float startX = (-(Mathf.Max(buttonParams.Length - 1, 0)) * buttonWidth / 2) + buttonPivot.x;

        for (int i = 0; i < buttonParams.Length; i++) {
            PopupButtonParams buttonParam = buttonParams[i];
            PopupButton button = PopupButton.Create(buttonParam.variant, bodyGroup ? bodyGroup : transform, new Vector3(startX + (i * buttonWidth), buttonPivot.y, 0));
            button.Init(this, i);
            button.SetLabel(buttonParam.labelId);
        }
    }

    /// <summary>
    /// Reuses buttons already in the list instead of spawning new ones; parameters beyond the
    /// list's length are ignored.
    /// </summary>
    public void SetButtonDatas (params PopupButtonParams[] buttonParams) {
        this.buttonParams = buttonParams;
        for (int i = 0; i < buttonParams.Length; i++) {
            PopupButtonParams buttonParam = buttonParams[i];
            if(i < buttons.Count){
                var button = buttons[i];
                button.Init(this, i);
                button.SetLabel(buttonParam.labelId);
            }else{
                break;
            }
        }
    }

    public void SetLabel (string labelId, params string[] parameters)
    {
        this.labelDisplay.Refresh(labelId, parameters);
    }
    public void SetLabelExplicit(string labelText){
        this.labelDisplay.RefreshExplicit(labelText);
    }
    public void HideLabel(){
        this.labelDisplay.gameObject.SetActive(false);
    }

    public void SetBody (string bodyId, params string[] parameters)
    {
        this.bodyDisplay.Refresh(bodyId, parameters);
    }
    public void SetBodyExplicit (string bodyText)
    {
        this.bodyDisplay.RefreshExplicit(bodyText);
    }

    public void SetActive (bool active) {
        this.gameObject.SetActive(active);
    }

    /// <summary>
    /// buttonIndex must fall within the array set by the last call to SetButtons or SetButtonDatas.
    /// </summary>
    public void ButtonAction (int buttonIndex) {
        var buttonParam = buttonParams[buttonIndex];
        if (buttonParam.closeOnPress) {
            willClose = true;
        }
        if (buttonParam.action != null) {
            buttonParam.action();
        }
        if (buttonParam.closeOnPress) {
            Close();
        }
    }

    private void CloseAction () {
        willClose = true;
        if (onCloseAction != null) {
            onCloseAction();
        }
        Close();
    }

    protected void Close () {
        if(ClosedEvent != null){
            ClosedEvent(this);
        }
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Ignored when the popup was initialised without a close action.
    /// </summary>
    public void EscapeButtonAction () {
        if (closeableViaButton) {
            CloseAction();
        }
    }

    #region EscapeBackable
    private void OnEnable () {
        EscapeButtonHandler.Register(this);
    }
    private void OnDisable () {
        EscapeButtonHandler.Deregister(this);
    }
    #endregion

}
