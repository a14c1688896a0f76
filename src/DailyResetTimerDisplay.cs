/*
 * Countdown label that writes the remaining time into the first localization parameter and ticks
 * down once a second. Stop and Resume pause and restart the tick. The two flags decide whether the
 * count goes past zero, hides, or holds at zero.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class DailyResetTimerDisplay : MonoBehaviour
{
    public bool allowNegative;
    public bool hideWhenNegative;

    private int SecondsRemaining { get { return secondsRemaining; } }
    private int secondsRemaining;

    public TMProLocalizedLabel display;


    public void Set(int seconds)
    {
        secondsRemaining = seconds;
        SetActive(true);

        this.ReinvokeRepeating(TickDown, 1f, 1f);
        // Ticks at once, so Set(10) shows 9 immediately.
        TickDown();
    }

    public void Stop()
    {
        this.CancelInvoke(TickDown);
    }

    public void Resume()
    {
        // A finished countdown is not restarted unless negative values are allowed.
        if (secondsRemaining > 0 || allowNegative)
            this.ReinvokeRepeating(TickDown, 1f, 1f);
    }

    private void RefreshDisplay()
    {
        display.localizationParams[0] = FormatHelper.FormatSeconds(secondsRemaining);
        display.Refresh();
    }

    private void TickDown()
    {
        secondsRemaining--;
        if (secondsRemaining < 0 && !allowNegative)
        {
            if (hideWhenNegative)
            {
                SetActive(false);
                this.CancelInvoke(TickDown);
            }
            else
            {
                // Without hiding, the display holds at 0 while the tick keeps running.
                secondsRemaining = 0;
            }
        }
        RefreshDisplay();
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
