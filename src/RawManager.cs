// Draws the debug panels of the managers that keep dated state, beside a debug screen's own buttons.
public static class RawManager
{
    public static void DrawDebugButtons(int startRow, int startColumn)
    {
        if (DailyRewardsManager.HasInstance())
        {
            DailyRewardsManager.Instance.DrawDebugGUI();
        }
        if (DailyTasksManager.HasInstance())
        {
            DailyTasksManager.Instance.DrawDebugGUI();
        }
    }
}
