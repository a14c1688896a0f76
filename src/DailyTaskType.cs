/// <summary>
/// Kinds of daily task goal; Invalid is the default value.
/// </summary>
public enum DailyTaskType
{
    Invalid,
    AnyRace,
    QuickRace,
    VersusRace,
    SpendFuel,
    Customize,
    Upgrade,
    PerfectStart,
    PerfectShift,
    TasksCompleted
}
