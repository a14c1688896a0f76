/*
 * Draws a three-segment horizontal bar by scaling transforms along x. Each segment's width is its
 * progress times the main bar's original width. The secondary bar starts where the main bar ends,
 * and the tertiary bar starts after both.
 */
using UnityEngine;

public class ColoredBar : MonoBehaviour
{
    public Transform mainBar;
    public Transform secondaryBar;
    public Transform tertiaryBar;
    private bool initialized;
    private Vector3 initialSize;
    private Vector3 initialPosition;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (!initialized)
        {
            initialSize = mainBar.localScale;
            initialPosition = mainBar.localPosition;
            initialized = true;
        }
    }

    public void Set(float mainProgress)
    {
        Set(mainProgress, 0f, 0f);
    }

    public void Set(float mainProgress, float secondaryProgress, float tertiaryProgress)
    {
        // Called here too, so a Set that runs before Awake still has the original size.
        Init();

        var initialPos = initialPosition;
        var initialSca = initialSize;
        var scale = initialSca;
        // For example, an original width of 100 at x = 0 with progress 0.5 and 0.25 gives main
        // width 50, secondary at 50 with width 25, and tertiary at 75.
        scale.x = mainProgress * initialSca.x;
        mainBar.localScale = scale;
        secondaryBar.SetLocalPositionX(initialPos.x + (initialSca.x * mainProgress));
        scale.x = secondaryProgress * initialSca.x;
        secondaryBar.localScale = scale;
        tertiaryBar.SetLocalPositionX(initialPos.x + (initialSca.x * (mainProgress + secondaryProgress)));
        scale.x = tertiaryProgress * initialSca.x;
        tertiaryBar.localScale = scale;
    }
}
