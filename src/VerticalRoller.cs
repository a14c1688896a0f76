/*
 * Roller that reacts to vertical drags: movement along screen Y is scaled by screen height, added
 * to speed and position, and applied to local Y only.
 */
using UnityEngine;

public class VerticalRoller : Roller
{
    private Vector3 lastWorldPos;

    public float camScale = 1f;

    protected override void CalcFactors()
    {
        normalizeFactor = 1f / Screen.height * speedFactor;
    }

    public override void Dragged(Vector2 touchPoint)
    {
        // With a 1000 px screen, speedFactor 1 and a 100 px drag, delta is 0.1; reverse flips only
        // the speed change, not the position change.
        float delta = (touchPoint.y - lastTouchPoint.y) * normalizeFactor;
        if (reverse)
        {
            speed -= delta * camScale;
        }
        else
        {
            speed += delta * camScale;
        }

        currentCoord += delta * 2f * camScale;
        lastTouchPoint = touchPoint;
    }

    protected override void ApplyMove()
    {
        tf.localPosition = new Vector3(initialPosition.x, currentCoord, initialPosition.z);
    }
}
