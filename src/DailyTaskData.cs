using System;
using UnityEngine;

[Serializable]
public class DailyTaskData
{
    #region Reward class
    public class Reward
    {
        public DailyTaskReward type;
        public int subtype;
        public int quantity;
    } 
    #endregion

    public int order;
    public DailyTaskType type;
    public DailyTaskRedir redir; // Redirect to another pane?
    public int requiredCounter;
    public float rewardLevelMult; // How much the reward will be multiplied
                                  // depending on the player's level.

    public float softPerFuel;

    public string titleId; // Might be an id or localized text.
    public string descId; // Might be an id or localized text.
    public Reward[] rewards = new Reward[0];

    public DailyTaskData.Reward GetAdjustedReward(
        DailyTaskData.Reward reward,
        int playerLevel,
        bool playerHasUnlimitedFuel)
    {
        if (reward.type == DailyTaskReward.Fuel && playerHasUnlimitedFuel)
        {
            // Convert fuel reward to soft.
            return new DailyTaskData.Reward()
            {
                type = DailyTaskReward.Soft,
                quantity = Mathf.FloorToInt(reward.quantity * this.softPerFuel * (1f + playerLevel * this.rewardLevelMult))
            };
        }
        else if(reward.type == DailyTaskReward.Soft)
        {
            // 1f + playerLevel * this.rewardLevelMult: This value should be same with "Daily Tasks" soft reward multiplier value.
            return new DailyTaskData.Reward()
            {
                type = DailyTaskReward.Soft,
                quantity = Mathf.FloorToInt(reward.quantity * (1f + playerLevel * this.rewardLevelMult))
            };
        }
        else
        {
            return reward;
        }
    }
}
