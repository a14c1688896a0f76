/// <summary>
/// States a daily can be in: active, completed or failed.
/// </summary>
public enum DailyState
{
    Inactive,
    Active,
    ActiveFailed,
    Completed,
    Failed
}
