/*
 * Turns a horizontal drag into upgrade cycling: if the x movement between touch down and up, as a
 * fraction of screen width, exceeds screenPercentThreshold, rightward drags go next and leftward
 * drags go back.
 */
using UnityEngine;

public class UpgradeSwipe : Touchable
{
    public UpgradePane control;
    private Vector2 initialPos;
    public float screenPercentThreshold;

    public override void OnTouchDown()
    {
        base.OnTouchDown();
        this.initialPos = Input.mousePosition;
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();
        // Example: a 216-pixel drag on a 1080-pixel-wide screen gives 0.2.
        float num = (Input.mousePosition.x - this.initialPos.x) / ((float) Screen.width);
        if (Mathf.Abs(num) > this.screenPercentThreshold)
        {
            if (num > 0f)
            {
                this.control.NextUpgradeAction();
            }
            else
            {
                this.control.PrevUpgradeAction();
            }
        }
    }
}
