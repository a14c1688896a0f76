/*
 * Tap-style race button with the same 90% press scaling as the hold button. It forwards touch down
 * and up to the MultiTouchButton base only while pressable, and logs after calling
 * ADManager.ShowADOnPause. A touch up always clears isPressed, even when not pressable.
 */
using UnityEngine;

public class RaceUIButton : MultiTouchButton {
    private Vector3 initialSize;
    public bool isPressed;
    public bool pressable = true;

    void Awake() {
        initialSize = transform.localScale;
    }

    public override void OnTouchDown(Vector2 position) {
        if (pressable) {
            ADManager.ShowADOnPause();
            Debug.Log("ShowADOnPause");
            base.OnTouchDown(position);
            transform.localScale = initialSize * 0.9f;
            isPressed = true;
        }
    }

    public override void OnTouchUp(Vector2 position) {
        if (pressable) {
            base.OnTouchUp(position);
            transform.localScale = initialSize;
        }

        isPressed = false;
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
}
