/// <summary>
/// Screens a daily task can send the player to, or none.
/// </summary>
public enum DailyTaskRedir
{
    None,
    Map,
    Upgrades,
    Customize,
    MainMenu
}
