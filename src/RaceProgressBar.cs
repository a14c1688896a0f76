/*
 * Shows race progress as an indicator sliding from start to end and a bar scaled to progress times
 * maxBarLength. Init is guarded by a flag, so calling it before Awake, and again from Awake,
 * resets the display only once.
 */
using UnityEngine;

public class RaceProgressBar : MonoBehaviour
{
    public Transform indicator;
    public Transform bar;

    public float start;
    public float end;

    public float maxBarLength;

    private bool initialized;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (!initialized)
        {
            indicator.SetLocalPositionX(start);
            bar.SetScaleX(0);
            initialized = true;
        }
    }

    public void Set(float progress)
    {
        // Mathf.Lerp clamps progress to 0 to 1 for the indicator, but the bar scale is not
        // clamped. With start -100, end 100 and progress 0.5, the indicator sits at 0.
        indicator.SetLocalPositionX(Mathf.Lerp(start, end, progress));
        bar.SetScaleX(progress * maxBarLength);
    }

    public void SetBarColor(Color color)
    {
        bar.GetComponent<Renderer>().material.color = color;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
