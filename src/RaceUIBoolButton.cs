/*
 * Hold-style race button that RaceUI polls through isPressed as the throttle. While pressable, a
 * touch down calls ADManager.ShowADOnPlay, shrinks it to 90% scale and marks it pressed. A touch
 * up always clears isPressed but restores the scale only when pressable.
 */
using UnityEngine;

public class RaceUIBoolButton : MultiTouchable {
    private Vector3 initialSize;
    public bool isPressed;
    public bool pressable = true;

    void Awake() {
        initialSize = transform.localScale;
    }

    public override void OnTouchDown(Vector2 position) {
        if (pressable) {
            ADManager.ShowADOnPlay();
            transform.localScale = initialSize * 0.9f;
            isPressed = true;
        }
    }

    public override void OnTouchUp(Vector2 position) {
        if (pressable) {
            transform.localScale = initialSize;
        }
        isPressed = false;
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
}
