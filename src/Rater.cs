/*
 * Counts app sessions in PlayerPrefs, adding one on each Init, and hands the standard rater base
 * counters for sessions, games, cash and win streak, plus a check and an action for the menu's
 * rater window. The window is opened only when the menu and its rater window both exist.
 */
using MIVEFEN.Rater.Standard;
using UnityEngine;

public class Rater : StandardRaterBase<Rater>
{
    private const string SessionsPrefsKey = "RaterSessions";

    private int sessions;

    public override void Init()
    {
        sessions = PlayerPrefs.GetInt(SessionsPrefsKey, 0) + 1;
        PlayerPrefs.SetInt(SessionsPrefsKey, sessions);

        Init(() => sessions,
            () => GameSessionInfo.totalGameCount,
            () => (int)PlayerData.Cash,
            () => AchievementManager.Instance.racesWonStreak,
            CanLaunchWindow,
            LaunchWindow);
    }

    private bool CanLaunchWindow()
    {
        return MenuControl.instance != null && MenuControl.instance.raterWindow != null;
    }

    private void LaunchWindow()
    {
        MenuControl.instance.raterWindow.gameObject.SetActive(true);
    }
}
