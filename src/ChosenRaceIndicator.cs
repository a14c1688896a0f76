/*
 * A marker that follows a target item, sized to that item, with a bobbing shadow. SetItem moves it
 * under the target's parent and scales it by the target's x scale. Update then repositions it
 * every frame.
 */
using UnityEngine;

public class ChosenRaceIndicator : MonoBehaviour
{
    private Vector3 initialScale;
    public Transform target;
    public Vector3 offset = new Vector3(0f, 50f, 0f);
    private float currentScaleFactor;

    public Transform shadow;
    private float shadowInitialY;
    private Vector3 shadowInitialScale;

    private Transform tf;
    private float startTime;
    private bool initialized;

    /// <summary>
    /// The original scale and shadow pose are captured only once, so repeated SetItem calls scale
    /// from the originals instead of compounding.
    /// </summary>
    private void Init()
    {
        if (!initialized)
        {
            tf = transform;
            initialScale = tf.localScale;
            shadowInitialY = shadow.localPosition.y;
            shadowInitialScale = shadow.localScale;
            initialized = true;
        }
    }

    public void SetItem(Transform target)
    {
        if (!initialized)
        {
            Init();
        }

        startTime = Time.time;

        this.target = target;
        tf.parent = target.parent;
        currentScaleFactor = target.localScale.x;
        // For example, a target scale of 0.8 makes the marker 0.8 times its initial size and
        // shifts it 40 up instead of 50.
        tf.localScale = initialScale * currentScaleFactor;
        RefreshPosition();
    }

    void Update()
    {
        if (target)
        {
            RefreshPosition();
        }
    }

    private void RefreshPosition()
    {
        tf.SetLocalPositionXY(target.localPosition + (offset * currentScaleFactor));
        // The shadow's offset swings by 10 divided by the marker's y scale, with a period of about
        // 2.1 s (2π/3). Its size swings between 0.75 and 1.25 of its initial scale.
        shadow.SetLocalPositionY(shadowInitialY - (Mathf.Sin((Time.time - startTime) * 3f) * 10f) / (initialScale.y * currentScaleFactor));
        shadow.localScale = shadowInitialScale * (1f - Mathf.Sin((Time.time - startTime) * 3f) / 4);
    }
}
