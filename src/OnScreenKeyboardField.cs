/*
 * Binds a text field to the device's on-screen keyboard: ToggleKeyboard opens or closes it, Update
 * copies the typed text into text and display each frame, and registered callbacks fire when input
 * is confirmed. The component is enabled only while a keyboard is open or in the editor, where
 * Update and trimming do nothing.
 */
using UnityEngine;

public class OnScreenKeyboardField : MonoBehaviour
{

    public string text;
    public int maxLength;

    private TouchScreenKeyboard tsk = null;
    public TextMeshBox display;

    private System.Action onDoneCallback;

    void Start()
    {
        // tsk is still null here unless ToggleKeyboard already ran, so outside the editor Update
        // stays off until a keyboard opens.
        enabled = tsk != null || Application.isEditor;
    }

    public void SetText(string text)
    {
        this.text = text;
        display.SetText(text);
    }

    public void ToggleKeyboard(bool active)
    {
        if (active)
        {
            TouchScreenKeyboard.hideInput = true;

            tsk = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false);

            //enable this field's update if it hasn't yet
            if (tsk != null || Application.isEditor)
            {
                enabled = true;
            }

            TrimInputAndDisplay();
        }
        else
        {
            if (tsk != null)
            {
                tsk.active = false;
            }

            enabled = false;
            tsk = null;
        }
    }

    void Update()
    {
        //don't care on Editor
        if (Application.isEditor || tsk == null)
            return;

        TrimInputAndDisplay();

        if (tsk.done && !tsk.wasCanceled)
        {
            InputDone();
        }
        // tsk is checked again here because the done callbacks have just run.
        if (tsk != null && (!tsk.active || tsk.wasCanceled))
        {
            ToggleKeyboard(false);
        }
    }

    private void TrimInputAndDisplay()
    {
        //don't care on Editor
        if (Application.isEditor)
            return;

        if (tsk != null)
        {
            //trim off any extra characters
            if (maxLength > 0 && tsk.text.Length > maxLength)
            {
                tsk.text = tsk.text.Substring(0, maxLength);
            }

            text = tsk.text;
        }

        display.SetText(text);
    }

    public void AddDoneCallback(System.Action action)
    {
        onDoneCallback += action;
    }

    public void RemoveDoneCallback(System.Action action)
    {
        onDoneCallback -= action;
    }

    private void InputDone()
    {
        if (onDoneCallback != null)
            onDoneCallback();
    }

    public void InputDoneCallBack()
    {
        if (onDoneCallback != null)
            onDoneCallback();
    }
}
