/*
 * Holds the runtime state of one daily task (type, status and progress counter) tied to its
 * DailyTaskData, plus a compact save record and a comparer for display order. Progress only moves
 * while the task is Active, is capped at the required count, and switches the task to Completed
 * when it reaches that count. Collecting the reward and resetting are explicit transitions called
 * by the owner.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.LitJson;
using UnityEngine;

[Serializable]
public class DailyTask
{
    #region SaveContainer
    public class SaveContainer
    {
        /// <summary>
        /// Short keys keep the saved JSON small. Type is stored so Load can match the record to the
        /// right task.
        /// </summary>
        [JsonAlias("t", false)] public DailyTaskType type;
        [JsonAlias("st", false)] public DailyTaskStatus status;
        [JsonAlias("c", false)] public int counter;
    }
    #endregion
    #region ImportanceComparer
    public class ImportanceComparer : IComparer<DailyTask>
    {
        private static int GetImportance(DailyTaskStatus status)
        {
            // Ranking used for sorting: Completed 2, Active 1, RewardCollected 0, and any other
            // status -1.
            switch (status)
            {
                case DailyTaskStatus.Active: return 1;
                case DailyTaskStatus.Completed: return 2;
                case DailyTaskStatus.RewardCollected: return 0;
            }

            return -1;
        }

        public int Compare(DailyTask x, DailyTask y)
        {
            // Null handling: a non-null task sorts before a null one, and two nulls compare equal.
            int result = x != null ? (y != null ? 0 : -1) : 1;
            if (result == 0)
            {
                // Higher values first.
                result = -GetImportance(x.status).CompareTo(
                    GetImportance(y.status));

                if (result == 0)
                {
                    // Tasks with equal importance fall back to their configured order, ascending.
                    result = x.data.order.CompareTo(y.data.order);
                }
            }

            return result;
        }
    }
    #endregion

    private DailyTaskData data;

    public DailyTaskType type;
    public DailyTaskStatus status;
    public int counter;

    private static ImportanceComparer defaultComparer = new ImportanceComparer();

    public DailyTask(DailyTaskData data)
    {
        // Data is required because the type and every progress limit come from it.
        if (data == null)
            throw new ArgumentException("data can't be null");

        this.data = data;
        this.type = data.type;
    }

    public static ImportanceComparer DefaultComparer
    {
        get { return defaultComparer; }
    }

    public DailyTaskData Data { get { return data; } }

    public void IncrementCounter(int count)
    {
        if (status != DailyTaskStatus.Active)
            return;

        // The counter is clamped between 0 and the required count. For example, with a required
        // count of 5, a counter of 4 plus 3 becomes 5, and the task becomes Completed.
        counter = Mathf.Clamp(counter + count, 0, data.requiredCounter);

        if (counter == data.requiredCounter)
            status = DailyTaskStatus.Completed;
    }

    public void MarkRewardCollected()
    {
        status = DailyTaskStatus.RewardCollected;
    }

    public void Reset()
    {
        status = DailyTaskStatus.Active;
        counter = 0;
    }

    public SaveContainer GetSave()
    {
        return new SaveContainer()
        {
            type = type,
            status = status,
            counter = counter
        };
    }

    public void Load(SaveContainer loadedSave)
    {
        // A record saved for a different task type is ignored, and the current state is kept.
        if (type != loadedSave.type)
            return;

        this.status = loadedSave.status;
        this.counter = loadedSave.counter;
    }
}
