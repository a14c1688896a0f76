/*
 * Credits window that fills its label with the joined credits text on Show, waits for the text to
 * lay out, then sets the roller's scroll end to the label height. It is registered for escape-back
 * only while shown.
 */
using TMPro;
using System.Collections;
using UnityEngine;

public class CreditsWindow : Window, IEscapeBackable
{
    public TextMeshPro label;
    public VerticalRoller roller;

    public override void Show()
    {
        base.Show();
        EscapeButtonHandler.Register(this);

        label.text = GameData.instance.creditsJoined;
        this.RestartCoroutine(RefreshRollerWhenLabelGenerated);
    }

    IEnumerator RefreshRollerWhenLabelGenerated()
    {
        // Bounds stay near zero until the text mesh is built, so the height is polled every frame.
        while (label.bounds.size.y < 0.1f)
        {
            yield return null;
        }

        RefreshRollerEnd();

        yield break;
    }

    void RefreshRollerEnd()
    {
        roller.end = label.bounds.size.y;
    }

    public override void Hide()
    {
        base.Hide();
        EscapeButtonHandler.Deregister(this);
    }

    void HideAction()
    {
        Hide();
    }

    public void EscapeButtonAction()
    {
        Hide();
    }
}
