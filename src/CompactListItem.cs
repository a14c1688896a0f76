using UnityEngine;

/// <summary>
/// One entry of a CompactList, holding its id. It is dimmed to half alpha when not active, and on
/// press it shows an ad and then reports its id to the list.
/// </summary>
public class CompactListItem : MonoBehaviour
{
    public CompactList control;
    public string itemId;
    public SpriteRenderer pic;
    public float width = 50f;

    public void Setup(CompactList control, string itemId)
    {
        this.control = control;
        this.itemId = itemId;
    }

    public void Toggle(bool itemEnabled)
    {
        if (pic)
        {
            pic.SetSpriteAlpha(itemEnabled ? 1f : 0.5f);
        }
    }

    private void PressedAction()
    {
        ADManager.ShowADOnAnyWhere();
        // control is set only by Setup, so a press before Setup has no list to report to.
        control.ItemPressed(itemId);
    }
}
