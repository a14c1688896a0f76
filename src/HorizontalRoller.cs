/*
 * Roller driven by horizontal drags. Each drag delta in pixels is scaled by speedFactor /
 * Screen.width and by camScale. The scaled delta is added to speed, or subtracted when reverse is
 * set. ApplyMove writes currentCoord as local X, keeping the initial y and z.
 */
using UnityEngine;

public class HorizontalRoller : Roller
{
    private Vector3 lastWorldPos;
    public float camScale = 1f;

    protected override void CalcFactors()
    {
        normalizeFactor = 1f / Screen.width * speedFactor;
    }

    public override void Dragged(Vector2 touchPoint)
    {
        float move = (touchPoint.x - lastTouchPoint.x) * normalizeFactor;

        if (reverse)
        {
            speed -= move * camScale;
        }
        else
        {
            speed += move * camScale;
        }

        // currentCoord moves by twice the scaled delta in the drag direction whatever reverse is
        // set to.
        currentCoord += move * 2f * camScale;
        lastTouchPoint = touchPoint;
    }

    protected override void ApplyMove()
    {
        tf.localPosition = new Vector3(currentCoord, initialPosition.y, initialPosition.z);
    }
}
