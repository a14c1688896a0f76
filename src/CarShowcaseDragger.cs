/*
 * Turns touches on this Touchable into showcase rotation. Touch down records the pointer position
 * and calls Pressed. Each drag sends the pointer movement since the last event, scaled to a
 * 1024x768 reference screen. Touch up calls Released.
 */
using UnityEngine;

public class CarShowcaseDragger : Touchable
{
    public CarShowcase carShowcase;

    private Vector2 lastTouchPos;
    private Vector2 normalizationFactor;

    private void Awake()
    {
        // For example, on a 2048x1536 screen the factor is 0.5 on both axes, so a 100-pixel drag
        // counts as 50.
        normalizationFactor = new Vector2(1024f / Screen.width, 768f / Screen.height);
        if (Mathf.Approximately(normalizationFactor.x, 0f))
        {
            normalizationFactor.x = 1f;
        }

        if (Mathf.Approximately(normalizationFactor.y, 0f))
        {
            normalizationFactor.y = 1f;
        }
    }

    public override void OnTouchDown()
    {
        base.OnTouchDown();
        lastTouchPos = Input.mousePosition;
        carShowcase.Pressed();
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();
        carShowcase.Released();
    }

    public override void OnTouchDrag()
    {
        base.OnTouchDrag();
        Vector2 delta = (Vector2) Input.mousePosition - lastTouchPos;
        delta.x *= normalizationFactor.x;
        delta.y *= normalizationFactor.y;
        carShowcase.Dragged(delta);
        // Updated after every drag so each delta covers only the movement since the previous
        // event.
        lastTouchPos = Input.mousePosition;
    }
}
