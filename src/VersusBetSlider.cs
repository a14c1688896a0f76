/*
 * Slider that copies its Progress onto a ProgressBar each time it refreshes.
 */
using UnityEngine;

public class VersusBetSlider : MenuSlider
{
    [SerializeField]
    private ProgressBar bar;

    protected override void InitInternal()
    {
        base.InitInternal();
        bar.Init();
    }

    protected override void Refresh()
    {
        base.Refresh();
        bar.Set(Progress);
    }
}
