/*
 * Shows a row of tier bosses, with checkmarks on beaten ones and padlocks on locked ones, then
 * animates one boss being beaten and the next being unlocked. Setup must run first: it builds an
 * instance for each slot, sets every state from currentBoss and stores that index for the
 * animations. AnimateForNext greys out and checks the current boss. Unless that boss is the last,
 * AnimateForNextBoss then drops the padlock and brings the next boss to full color. The Anim
 * callbacks act on whichever picture currentBossPic holds at that moment.
 */
using UnityEngine;
using DG.Tweening;

public class TierBossProgressIndicator : MonoBehaviour
{
    public SpriteRenderer[] tierBossPics;
    public Renderer[] lines;
    public SpriteRenderer[] checkmarks;

    bool lockpadSet = false;
    public GameObject[] lockpads;
    public ParticleSystem lockParticles;

    public void Setup(int currentBoss, string[] tierBossIds)
    {
        for (int i = 0; i < tierBossPics.Length; i++)
        {
            Renderer tierBossPic = tierBossPics[i];

            // Replace tierBossPic with tierBoss animator.
            GameObject newTierBoss = Instantiate(MenuSprites.Instance.GetMapGameObject(tierBossIds[i]));
            newTierBoss.transform.parent = tierBossPics[i].transform;
            newTierBoss.transform.localPosition = new Vector3(0, -20.3f, 1); // to be sorted in tier boss prefab
            newTierBoss.transform.localScale = Vector3.one * 0.93f;

            foreach (Transform t in newTierBoss.transform.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = LayerMask.NameToLayer("RaceLoader");
            }
            tierBossPic = newTierBoss.GetComponentInChildren<Renderer>();
            // From here tierBossPic is the new instance's renderer, so the shader, grayscale and
            // color below apply to it and not to the original sprite.
            tierBossPic.material.shader = Shader.Find("Unlit/Transparent Texture Tint Grayscale");

            if (currentBoss > i)
            {
                checkmarks[i].enabled = true;
                lines[i].SetMaterialAlpha(0.5f);
                tierBossPic.material.SetFloat("_GrayscaleFactor", 1);
                if (i > 0)
                    lockpads[i - 1].SetActive(false);
            }
            else
            {
                tierBossPic.material.SetFloat("_GrayscaleFactor", 0);
                checkmarks[i].enabled = false;
                if (i > 0)
                {
                    // With currentBoss 2 of 4, slots 0 and 1 are checked and grayscale, slot 2 is
                    // white with padlock 1 hidden, and slot 3 is dimmed behind padlock 2.
                    if (currentBoss != i)
                    {
                        lockpads[i - 1].SetActive(true);
                        tierBossPic.material.color = new Color(0.5f, 0.5f, 0.5f);
                    }
                    else
                    {
                        lockpads[i - 1].SetActive(false);
                        tierBossPic.material.color = Color.white;
                    }
                }
            }
        }

        if (lockParticles)
        {
            for (int i = 0; i < lockpads.Length; i++)
            {
                // The particles move to the first padlock shown, which is the one AnimPadlock
                // opens next, lockpads[currentBoss].
                if (lockpads[i].activeSelf)
                {
                    lockParticles.transform.SetPositionX(lockpads[i].transform.position.x);
                    break;
                }
            }
        }

        currentBossIndex = currentBoss;
    }


    int currentBossIndex;
    SpriteRenderer currentBossPic;

    public void AnimateForNext(float delay)
    {
        this.Invoke(AnimateForNext, delay);
    }

    public void AnimateForNext()
    {
        currentBossPic = tierBossPics[currentBossIndex];

        Sequence bossSeq = DOTween.Sequence();

        bossSeq.Append(DOTween.To(AnimCurrentBossShine, 1, 0, 0.3f));
        bossSeq.Append(DOTween.To(AnimCurrentBossGrayscale, 0, 1, 0.3f));
        // Joined to the grayscale step, so the checkmark pops in while the boss turns grey. Its
        // scale is set to zero when the sequence is built, so it stays hidden during the shine.
        bossSeq.Join(GetCheckmarkAnim(0.3f));
        if(currentBossIndex < tierBossPics.Length - 1)
            bossSeq.OnComplete(AnimateForNextBoss);

    }

    void AnimateForNextBoss()
    {
        currentBossPic = tierBossPics[currentBossIndex + 1];

        AnimPadlock();

        Transform bossPicTransform = currentBossPic.transform;

        Vector3 originalScale = bossPicTransform.localScale;


        Sequence bossSeq = DOTween.Sequence();
        // originalScale is captured before any tween, so the last step returns to it exactly.
        bossSeq.Append(bossPicTransform.DOScale(originalScale * 1.3f, 0.3f).SetDelay(0.5f));
        bossSeq.Join(DOTween.To(AnimCurrentBossColor, 1, 0, 0.3f));
        bossSeq.Append(DOTween.To(AnimCurrentBossShine, 1, 0, 0.3f));
        bossSeq.Append(bossPicTransform.DOScale(originalScale, 0.3f));

        bossSeq.Play();
    }

    void AnimCurrentBossShine(float progress)
    {
        currentBossPic.GetComponentInChildren<MeshRenderer>().material.SetFloat("_Progress", progress);
    }

    void AnimCurrentBossGrayscale(float progress)
    {
        currentBossPic.GetComponentInChildren<MeshRenderer>().material.SetFloat("_GrayscaleFactor", progress);
    }

    void AnimCurrentBossColor(float progress)
    {
        // Progress 1 gives the locked grey and 0 gives white, so the tween from 1 to 0 lifts the
        // dimming.
        currentBossPic.GetComponentInChildren<MeshRenderer>().material.color = Color.Lerp(Color.white, new Color(0.5f, 0.5f, 0.5f), progress);
    }

    Tweener GetCheckmarkAnim(float time)
    {
        checkmarks[currentBossIndex].enabled = true;
        Transform checkmarkTransform = checkmarks[currentBossIndex].transform;

        Vector3 checkmarkOriginalScale = checkmarkTransform.localScale;
        checkmarkTransform.localScale = Vector3.zero;
        return checkmarkTransform.DOScale(checkmarkOriginalScale, time).SetEase(Ease.OutBack, 3f);

    }

    void AnimPadlock()
    {
        GameObject lockpad = lockpads[currentBossIndex];

        lockpad.GetComponent<SpriteRenderer>().sprite = MenuSprites.Instance.iconUnlock;
        if(lockParticles)
            lockParticles.Emit(20);
        // Moves the padlock down 200 units from where it is, not to an absolute height.
        lockpad.transform.DOLocalMoveY(-200f, 0.5f).SetEase(Ease.InBack).SetRelative();
    }
}
