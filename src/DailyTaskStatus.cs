/// <summary>
/// Daily task progress: active, completed, then reward collected.
/// </summary>
public enum DailyTaskStatus
{
    Active,
    Completed,
    RewardCollected
}
