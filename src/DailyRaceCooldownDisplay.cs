/*
 * Text countdown for the daily race cooldown: Set starts a once-per-second tick from the given
 * seconds, the tick stops when it reaches zero, and hiding the object cancels it. SetForRepeat and
 * SetForNext only swap the caption's localization key.
 */
using MIVEFEN.Localization;
using UnityEngine;

public class DailyRaceCooldownDisplay : MonoBehaviour
{
    public TextMesh display;
    public TMLocalizedLabel label;
    private int currentSeconds;

    public void Set(int seconds)
    {
        currentSeconds = seconds;

        this.ReinvokeRepeating(Tick, 1f, 1f);
        Refresh();
    }

    public void SetForRepeat()
    {
        label.Refresh("map_repeat_race");
    }

    public void SetForNext()
    {
        label.Refresh("map_next_race_delay");
    }

    private void Tick()
    {
        currentSeconds--;
        if (currentSeconds == 0)
            this.CancelInvoke(Tick);
        Refresh();
    }

    private void Refresh()
    {
        display.text = FormatHelper.FormatSeconds(currentSeconds);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        if (!active)
            this.CancelInvoke(Tick);
    }
}
