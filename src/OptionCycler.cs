/*
 * Drives a previous/next selector that shows either text or a sprite between two arrows. Set
 * records which directions are allowed and dims the arrows. The button callbacks pass -1 or +1 to
 * the change action only when that direction is allowed.
 */
using System;
using UnityEngine;

public class OptionCycler : MonoBehaviour
{
    public TextMesh label;
    public TMPro.TextMeshPro tmpLabel;
    public SpriteRenderer pic;

    public SpriteRenderer previousArrow;
    public SpriteRenderer nextArrow;

    private bool prevEnabled;
    private bool nextEnabled;

    private Action<int> onChangeAction;

    public void SetChangeAction(Action<int> changeAction)
    {
        onChangeAction = changeAction;
    }

    public void Set(bool prevEnabled, bool nextEnabled)
    {
        this.nextEnabled = nextEnabled;
        Color next = nextArrow.color;
        // A disabled arrow is drawn at half alpha but stays visible.
        next.a = nextEnabled ? 1.0f : 0.5f;
        nextArrow.color = next;

        this.prevEnabled = prevEnabled;
        Color prev = previousArrow.color;
        prev.a = prevEnabled ? 1.0f : 0.5f;
        previousArrow.color = prev;
    }

    public void Set(string labelText, bool prevEnabled, bool nextEnabled)
    {
        // The TextMesh label wins when both text components are assigned, and the sprite is hidden
        // so text and picture don't show together.
        if (label)
        {
            label.text = labelText;
            label.gameObject.SetActive(true);
        }
        else if (tmpLabel)
        {
            tmpLabel.text = labelText;
            tmpLabel.gameObject.SetActive(true);
        }

        if (pic)
            pic.enabled = false;

        Set(prevEnabled, nextEnabled);
    }

    public void Set(Sprite sprite, bool prevEnabled, bool nextEnabled)
    {
        if (label)
            label.gameObject.SetActive(false);
        if (tmpLabel)
            tmpLabel.gameObject.SetActive(false);

        if (pic)
        {
            pic.sprite = sprite;
            pic.enabled = true;
        }

        Set(prevEnabled, nextEnabled);
    }
    #region UI Callback

    private void PreviousButtonPressed()
    {
        // A disabled direction ignores presses, as does a cycler with no change action set.
        if (prevEnabled && onChangeAction != null)
        {
            onChangeAction.Invoke(-1);
        }
    }

    private void NextButtonPressed()
    {
        if (nextEnabled && onChangeAction != null)
        {
            onChangeAction.Invoke(1);
        }
    }

    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }
    #endregion
}
