/*
 * A touch button whose underlay sprite follows the press state. Touches reach MultiTouchButton
 * only while it is pressable, and SetDisabled switches it off and shows the inactive sprite.
 */
using UnityEngine;

public class NitroButton : MultiTouchButton
{
    public bool isPressed = false;

    public SpriteRenderer underlay;

    public Sprite pressedSprite;
    public Sprite releasedSprite;
    public Sprite inactiveSprite;

    public bool pressable = true;

    public void SetDisabled()
    {
        pressable = false;
        underlay.sprite = inactiveSprite;
    }

    public void SetState(int state)
    {
        // The sprite choice depends on isPressed alone.
        if (isPressed)
        {
            underlay.sprite = pressedSprite;
        }
        else
        {
            underlay.sprite = releasedSprite;
        }
    }

    public override void OnTouchDown(Vector2 position)
    {
        if (pressable)
        {
            ADManager.ShowADOnPlay();
            base.OnTouchDown(position);
            underlay.sprite = pressedSprite;

            isPressed = true;
        }

    }

    public override void OnTouchUp(Vector2 position)
    {
        if (pressable)
        {
            base.OnTouchUp(position);

            underlay.sprite = releasedSprite;
        }

        // Cleared even when not pressable, so disabling the button during a press still leaves it
        // released.
        isPressed = false;

    }

    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    void Update () 
	{
    
	}
}
