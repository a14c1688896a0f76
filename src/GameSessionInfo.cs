/*
 * Holds per-process game counters as static fields. Init adds one to the session count saved in
 * PlayerPrefs, and RaceCompleted keeps the win tally and the current losing streak.
 */
using UnityEngine;

public static class GameSessionInfo
{
    private const string SessionsPrefsKey = "SessionCount";

    public static int sessionNumber;
    public static int totalGameCount;
    public static int winCount;
    public static int timesLostLastRace;
    public static int iapsBought;
    public static int resultsOfferClicks;
    public static int resultsOfferShownTimes;
    public static bool resultsOfferIAPClicked;
    public static bool isViewingPromotion;
    public static bool manuallyEnteredIntoStarter;
    public static bool askedAboutLowFuel { get; set; }

    public static void Init()
    {
        // With no saved key the count reads 0, so the first launch becomes session 1. Each further
        // call to Init adds another session.
        sessionNumber = PlayerPrefs.GetInt(SessionsPrefsKey, 0) + 1;
        PlayerPrefs.SetInt(SessionsPrefsKey, sessionNumber);
        PlayerPrefs.Save();
    }

    public static bool IsFirst()
    {
        // Before Init runs, sessionNumber is 0, which also counts as the first session.
        return sessionNumber <= 1;
    }

    public static void RaceCompleted(RaceData raceData, bool hasWon)
    {
        if (hasWon)
        {
            winCount++;
            // A win ends the losing streak, so the next loss counts from 1.
            timesLostLastRace = 0;
        }
        else
        {
            timesLostLastRace++;
        }
    }
}
