/*
 * Lays out a row of checkboxes centred on the parent and ticks the first checkmarkCount of them.
 * AnimateForNext plays the clip on the first unticked box. Both counts must not exceed their array
 * lengths.
 */
using UnityEngine;

public class CheckboxGroup : MonoBehaviour
{
    public SpriteRenderer[] checkmarks;
    public float checkmarkWidth = 90f;
    public GameObject[] checkboxes;
    public AnimationClip animClip;
    public float AnimTime { get { return 0.55f; } }

    private int checkmarkCount;

    public void Set(int checkboxCount, int checkmarkCount)
    {
        this.checkmarkCount = checkmarkCount;

        // Centres the row; for example, 3 boxes 90 apart give startX = -90 and positions -90, 0
        // and 90.
        float startX = -Mathf.Max(checkboxCount - 1, 0) * checkmarkWidth / 2;

        int i;
        for (i = 0; i < checkboxCount; i++)
        {
            checkboxes[i].SetActive(true);
            checkboxes[i].transform.localPosition = new Vector3(startX + i * checkmarkWidth, 0f);
        }

        for (; i < checkboxes.Length; i++)
        {
            checkboxes[i].SetActive(false);
        }

        for (i = 0; i < checkmarkCount; i++)
        {
            checkmarks[i].enabled = true;
        }

        for (; i < checkmarks.Length; i++)
        {
            checkmarks[i].enabled = false;
        }
    }

    public void AnimateForNext(float delay)
    {
        this.Invoke(AnimateForNext, delay);
    }

    public void AnimateForNext()
    {
        // checkmarkCount is the index of the first unticked box, so it must be below
        // checkboxes.Length. Each call adds another Animation component, and a speed of 2 plays
        // the clip at double rate.
        Animation anim = checkboxes[checkmarkCount].AddComponent<Animation>();
        anim.AddClip(animClip, animClip.name);
        anim.clip = animClip;
        anim[animClip.name].speed = 2f;
        anim.Play();
    }
}
