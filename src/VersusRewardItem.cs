/*
 * Shows one streak reward slot with checkmark, padlock and amount, and fades the checkmark in or
 * the padlock out. It keeps only one tween, so starting any animation or calling Set stops the one
 * before.
 */
using UnityEngine;
using DG.Tweening;


public class VersusRewardItem : MonoBehaviour
{

    [SerializeField]
    private SpriteRenderer checkmark;
    [SerializeField]
    private SpriteRenderer padlock;
    [SerializeField]
    private TextMesh rewardDisplay;

    Tweener tweener;

    public void Set(bool finished, bool locked, int reward)
    {
        checkmark.gameObject.SetActive(finished);
        if (finished)
            checkmark.SetSpriteAlpha(1);
        padlock.gameObject.SetActive(locked);
        if (locked)
            padlock.SetSpriteAlpha(1);
        rewardDisplay.text = reward.ToString();
        // A running fade is killed so it cannot overwrite the alpha just set.
        if(tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
    }

    public void AnimateShowCheckmark(float duration)
    {
        KillTween();
        checkmark.gameObject.SetActive(true);
        // Alpha starts at 0 so the fade runs from fully transparent.
        checkmark.SetSpriteAlpha(0);
        tweener = DOTween.To(a => checkmark.SetSpriteAlpha(a), 0f, 1f, duration);
    }

    public void AnimateHidePadlock(float duration)
    {
        KillTween();
        tweener = DOTween.To(a => padlock.SetSpriteAlpha(a), 1f, 0f, duration)
            .OnComplete(() => padlock.gameObject.SetActive(false));
    }

    private void KillTween()
    {
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
