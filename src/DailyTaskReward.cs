/// <summary>
/// Reward kinds for a daily task: soft, hard, fuel or subparts.
/// </summary>
public enum DailyTaskReward
{
    Soft,
    Hard,
    Fuel,
    Subparts
}
