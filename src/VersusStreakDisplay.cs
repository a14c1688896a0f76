/*
 * Shows a versus tier's daily streak as a step/max label, a progress bar, a countdown label and a
 * horizontal strip of reward items. RefreshForTier pulls step, max and rewards from VersusManager
 * and lays the strip out at rest. AnimateForNext plays the move to the next step and then calls
 * RefreshForTier to sync with manager data again. Both paths call StopAnim first, so a new
 * sequence never runs beside an old one. Init must run before either, because it records the
 * strip's resting X.
 */
using System.Collections.Generic;
using DG.Tweening;
using MIVEFEN.Localization;
using UnityEngine;

public class VersusStreakDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMesh streakTimeDisplay;
    [SerializeField]
    private TextMesh streakDisplay;
    [SerializeField]
    private ProgressBar streakProgressBar;
    [SerializeField]
    private Transform rewardItemsParent;
    [SerializeField]
    private GameObject rewardItemPrefab;
    [SerializeField]
    private List<VersusRewardItem> rewardItems = new List<VersusRewardItem>();
    [SerializeField]
    private float rewardItemWidth = 170f;
    /// <summary>
    /// Scale of the highlighted current reward item; all other items sit at scale 1.
    /// </summary>
    private float currentItemScale = 1.4f;
    /// <summary>
    /// Parent's local X recorded in Init; every strip offset is added to this base.
    /// </summary>
    private float rewardItemStartX;
    private Sequence seq;

    public void Init()
    {
        streakProgressBar.Init();
        rewardItemStartX = rewardItemsParent.transform.localPosition.x;
    }

    private void CreateRewardItems(int totalItems)
    {
        // Spawns only the missing items and places item i at rewardItemWidth * i, so with the
        // default width the fourth item sits at 510.
        for (int i = rewardItems.Count; i < totalItems; i++)
        {
            VersusRewardItem versusRewardItem = CreationHelper.SpawnLocal<VersusRewardItem>(rewardItemPrefab, rewardItemsParent, default(Vector3));
            versusRewardItem.transform.SetLocalPositionX((float)rewardItemWidth * i);
            rewardItems.Add(versusRewardItem);
        }

        // Hiding surplus items keeps them in the pool, so a later tier with more rewards reuses
        // them.
        for (int j = 0; j < rewardItems.Count; j++)
        {
            rewardItems[j].SetActive(j < totalItems);
        }
    }

    public void RefreshForTier(int tier)
    {
        int streakStep = VersusManager.Instance.GetStreakStep(tier);
        int streakMax = VersusManager.Instance.GetStreakMax(tier);
        streakDisplay.text = streakStep + "/" + streakMax;
        streakProgressBar.Set((float)streakStep / (float)streakMax);
        StartTimeCounter();
        VersusStreakData streakData = VersusManager.Instance.GetStreakData(tier);
        RefreshRewards(streakStep, streakData);
    }

    private void RefreshRewards(int step, VersusStreakData streakData)
    {
        StopAnim();
        CreateRewardItems(streakData.rewards.Length);
        int lastIndex = streakData.rewards.Length - 1;
        // Completed means the step has passed every reward: with 5 rewards and step 5, lastIndex
        // is 4, isCompleted is true and currentIndex clamps to 4, so every item shows as past and
        // the last stays enlarged.
        bool isCompleted = step >= lastIndex + 1;
        int currentIndex = Mathf.Clamp(step, 0, lastIndex);
        for (int i = 0; i < streakData.rewards.Length; i++)
        {
            int reward = streakData.rewards[i];
            VersusRewardItem versusRewardItem = rewardItems[i];
            // With step 2 of 5 rewards, items 0 and 1 are past, item 2 is current and items 3 and
            // 4 are future.
            bool isPast = i < currentIndex || isCompleted;
            bool isFuture = i > currentIndex;
            bool isCurrent = i == currentIndex || (isCompleted && i == lastIndex);
            versusRewardItem.Set(isPast, isFuture, reward);
            versusRewardItem.transform.localScale = Vector3.one * (isCurrent ? currentItemScale : 1f);
        }

        // Shifts the strip toward the current item, with extra offset near either end; see
        // GetRewardPositionOffset.
        rewardItemsParent.SetLocalPositionX(rewardItemStartX + GetRewardPositionOffset(currentIndex, streakData.rewards.Length));
    }

    public void AnimateForNext(int tier, int currentStep, int maxStep)
    {
        StopAnim();
        int nextStep = currentStep + 1;
        // Indexes the pool directly, so currentStep must be a valid item index; a next item is
        // used only when nextStep is within maxStep.
        VersusRewardItem currentItem = rewardItems[currentStep];
        VersusRewardItem nextItem = null;
        if (nextStep <= maxStep)
        {
            nextItem = rewardItems[nextStep];
        }

        currentItem.AnimateShowCheckmark(0.5f);
        if (nextItem)
        {
            // About 2 s in all: a 0.5 s wait while the checkmark shows, current item shrinks to 1,
            // strip slides left one item width, padlock hides, next item pops up to the current
            // scale, then everything is rebuilt from manager data.
            seq = DOTween.Sequence().AppendInterval(0.5f).Append(currentItem.transform.DOScale(1f, 0.5f))
                .Append(rewardItemsParent.transform.DOLocalMoveX(rewardItemsParent.transform.localPosition.x - rewardItemWidth, 0.5f))
                .AppendCallback(delegate { nextItem.AnimateHidePadlock(0.5f); })
                .Append(nextItem.transform.DOScale(currentItemScale, 0.5f).SetEase(Ease.OutBack))
                .AppendCallback(delegate { RefreshForTier(tier); });
        }

        seq.Play();
    }

    private void StopAnim()
    {
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }
    }

    /// <summary>
    /// Positive for steps 0 and 1, negative for the last three steps, zero between. With width 170
    /// and 10 rewards: step 0 gives 340, step 1 gives 170, step 6 gives 0, step 8 gives -170 * (8 -
    /// 6) = -340.
    /// </summary>
    private float GetRewardPositionOffset(int step, int stepCount)
    {
        float offset = 0f;
        if (step < 2)
        {
            offset = rewardItemWidth * (2 - step);
        }
        else if (step > stepCount - 4)
        {
            offset = (0f - rewardItemWidth) * (step - (stepCount - 4));
        }

        return offset;
    }

    private void StartTimeCounter()
    {
        RefreshTime();
        // Updates the label at once, then hands RefreshTime to ReinvokeRepeating with 0.9 s and 1
        // s arguments.
        this.ReinvokeRepeating(RefreshTime, 0.9f, 1f);
    }

    private void RefreshTime()
    {
        streakTimeDisplay.text = LocalizationManager.GetText("ends_in_vs") + " " + FormatHelper.FormatSeconds(VersusManager.Instance.DailyStreakRemainingSeconds);
    }
}
