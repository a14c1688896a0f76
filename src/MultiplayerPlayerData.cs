/*
 * Keeps a static pool of leaderboard scores from which multiplayer opponents are drawn, and Init
 * must run first because every other method reads the collections it creates. AddData stores each
 * leaderboard's list and merges its users into one pool deduplicated by userId.
 * AddCurrentPlayerData records the local player and marks them used, so non-ranking draws skip
 * them. OpponentFromScorePosition draws from that pool, MarkOpponentAsUsed asks
 * MultiplayerController for fresh data as unused entries run low, and CheckSavedData rebuilds the
 * lists from PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerPlayerData
{
    private static string logTag = "[AMP] ";

    /// <summary>
    /// Score list per leaderboard, replaced whole on each AddData; the list index is what
    /// OpponentFromScorePosition treats as the position.
    /// </summary>
    private static Dictionary<LeaderboardID, List<GameServicesScore>> playerData;
    private static List<GameServicesScore> allPlayerData;
    /// <summary>
    /// Scores already handed out or belonging to the local player; membership is checked by userId.
    /// </summary>
    private static List<GameServicesScore> usedPlayers;
    private static Dictionary<LeaderboardID, GameServicesScore> currentPlayerData;
    public static Opponent[,] rankingOpponents;

    public static void Init()
    {
        playerData = new Dictionary<LeaderboardID, List<GameServicesScore>>();
        currentPlayerData = new Dictionary<LeaderboardID, GameServicesScore>();
        allPlayerData = new List<GameServicesScore>();
        usedPlayers = new List<GameServicesScore>();
        rankingOpponents = new Opponent[6, 24];
    }

    public static void AddData(LeaderboardID leaderboardId, List<GameServicesScore> scoreList)
    {
        // Remove-then-add replaces an earlier list for the same leaderboard instead of throwing on
        // a duplicate key.
        if (playerData.ContainsKey(leaderboardId))
        {
            playerData.Remove(leaderboardId);
        }

        playerData.Add(leaderboardId, scoreList);

        foreach (GameServicesScore score in scoreList)
        {
            // A user on several leaderboards enters the pool once, kept as the first score seen
            // for them.
            if (!WasPlayerUsed(score, allPlayerData))
            {
                allPlayerData.Add(score);
            }
        }

        SavePlayerData(leaderboardId, scoreList);
    }

    public static void AddCurrentPlayerData(LeaderboardID leaderboardId, GameServicesScore score)
    {
        // Scores without a userId are dropped before any state or PlayerPrefs change.
        if (string.IsNullOrEmpty(score.userId))
        {
            return;
        }

        if (currentPlayerData.ContainsKey(leaderboardId))
        {
            currentPlayerData.Remove(leaderboardId);
        }

        currentPlayerData.Add(leaderboardId, score);
        SaveCurrentPlayerData(leaderboardId, score);

        MarkOpponentAsUsed(score);
    }

    public static Opponent OpponentFromScorePosition(int positionIndex, LeaderboardID leaderboardId, bool forRanking = false)
    {
        Opponent opp = new Opponent();
        GameServicesScore score;
        
        if (playerData.ContainsKey(leaderboardId))
        {
            List<GameServicesScore> currentList = playerData[leaderboardId];
            // An index past the end of the list falls back to a random pool entry.
            if (positionIndex < currentList.Count)
            {
                score = currentList[positionIndex];
            }
            else
            {
                // error - get a random opponent
                score = allPlayerData[Random.Range(0, allPlayerData.Count)];
            }
        }
        else
        {
            if (allPlayerData == null || allPlayerData.Count == 0)
            {
                // With no list for this leaderboard and an empty pool, the result is null rather
                // than an opponent.
                return null;
            }

            score = allPlayerData[Random.Range(0, allPlayerData.Count)];
        }

        
        // Outside rankings, a used userId is redrawn at random until an unused one comes up, so
        // the pool must hold at least one unused entry; ranking requests may repeat users.
        if(WasPlayerUsed(score) && !forRanking)
        {
            do
            {
                score = allPlayerData[Random.Range(0, allPlayerData.Count)];

            } while (WasPlayerUsed(score));
        }

        // The opponent carries only the chosen userId; its other fields keep their defaults.
        opp.multiPlayerId = score.userId;
        return opp;
    }

    private static bool WasPlayerUsed(GameServicesScore score, List<GameServicesScore> listToCheck = null)
    {
        return WasPlayerUsed(score.userId, listToCheck);
    }

    private static bool WasPlayerUsed(string userId, List<GameServicesScore> listToCheck = null)
    {
        if (listToCheck == null)
        {
            listToCheck = usedPlayers;
        }
        
        return listToCheck.FindIndex(s => s.userId == userId) >= 0;
    }

    private static void SaveCurrentPlayerData(LeaderboardID leaderboardId, GameServicesScore score)
    {
        PlayerPrefs.Save();
    }

    private static void SavePlayerData(LeaderboardID leaderboardId, List<GameServicesScore> scoreList)
    {
        string fullLine = string.Empty;
        string avatarUrl = string.Empty;
        foreach (GameServicesScore score in scoreList)
        {
            if (string.IsNullOrEmpty(avatarUrl))
            {
                avatarUrl = "[none]";
            }
        }

        // The key is the leaderboard's enum name, the same key that HasSavedData and
        // CheckSavedData probe.
        PlayerPrefs.SetString(leaderboardId.ToString(), fullLine);
        PlayerPrefs.Save();
    }

    public static void CheckSavedData()
    {
        if (HasSavedData())
        {
            System.Array leaderIds = System.Enum.GetValues(typeof(LeaderboardID));
            foreach (LeaderboardID leaderboardID in leaderIds)
            {
                if (PlayerPrefs.HasKey(leaderboardID.ToString()))
                {
                    // Set before the Add calls below, so the controller knows which leaderboard is
                    // being restored.
                    MultiplayerController.currentLoadingLeaderboardId = leaderboardID;
                    GameServicesScore currentScore;
                    // The local player's record is stored under the same name prefixed with "PL"
                    // and is parsed as a single record starting at index 0.
                    string line = PlayerPrefs.GetString("PL" + leaderboardID.ToString());
                    if (!string.IsNullOrEmpty(line))
                    {
                        string[] scoreParamsArray = line.Split('|');
                        currentScore = ParseScore(scoreParamsArray, 0);
                    }
                    else
                    {
                        currentScore = new GameServicesScore();
                    }

                    MultiplayerController.playerScore = currentScore;
                    AddCurrentPlayerData(leaderboardID, currentScore);
                
                    List<GameServicesScore> scoreList = new List<GameServicesScore>();
                    line = PlayerPrefs.GetString(leaderboardID.ToString());
                    if (line.Length > 0)
                    {
                        line = line.Substring(0, line.Length - 1);
                    }
                    string[] scoresArray = line.Split('|');
                    // Records are four fields each. "a|b|c|d|e|f|g|h|" loses its last character,
                    // splits into 8 fields, and yields records at 0 and 4; i + 2 must exist
                    // because ParseScore reads up to start + 2.
                    for (int i = 0; i + 2 < scoresArray.Length; i += 4)
                    {
                        currentScore = ParseScore(scoresArray, i);
                        scoreList.Add(currentScore);
                    } 

                    scoreList.Sort(delegate(GameServicesScore p1, GameServicesScore p2) { return p1.rank.CompareTo(p2.rank); });
                    AddData(leaderboardID, scoreList);
                    MultiplayerController.instance.InitLoadedScores(scoreList, true);
                }
            }
        }
    }

    private static GameServicesScore ParseScore(string[] splitString, int startIndex)
    {
        GameServicesScore score = new GameServicesScore();
        // Field start+1 holds the avatar URL, with "[none]" standing for no avatar, and field
        // start+2 holds the rank.
        string avatarUrl = splitString[startIndex + 1];
        if (avatarUrl == "[none]")
        {
            avatarUrl = string.Empty;
        }

        double tempD = 0;
        // The rank is parsed as a double and truncated, so "3.0" gives 3; an unparsable field
        // leaves the default rank.
        if (double.TryParse(splitString[startIndex + 2], out tempD)) score.rank = (int) tempD;

        return score;
    }

    public static bool HasSavedData(LeaderboardID leaderboardId)
    {
        bool hasData = false;
        // empty_id means any leaderboard: the result is true if any enum name has a PlayerPrefs
        // key. Otherwise it is true only when the given id's own name has one.
        if (leaderboardId == LeaderboardID.empty_id)
        {
            System.Array leaderIds = System.Enum.GetValues(typeof(LeaderboardID));
            foreach (LeaderboardID leaderboardID in leaderIds)
            {
                if (PlayerPrefs.HasKey(leaderboardID.ToString()))
                {
                    hasData = true;
                }
            }
        }
        else
        {
            System.Array leaderIds = System.Enum.GetValues(typeof(LeaderboardID));
            foreach (LeaderboardID leaderboardID in leaderIds)
            {
                if (PlayerPrefs.HasKey(leaderboardID.ToString()) && leaderboardID.ToString().Equals(leaderboardId.ToString()))
                {
                    hasData = true;
                    break;
                }
                
            }
        }

        return hasData;
    }
    
    private static bool HasSavedData()
    {
        return HasSavedData(LeaderboardID.empty_id);
    }
    
    public static void MarkOpponentAsUsed(Opponent opponent)
    {
    }
    
    private static void MarkOpponentAsUsed(GameServicesScore score)
    {
        if (score == null)
        {
            return;
        }
        
        if (!WasPlayerUsed(score))
        {
            usedPlayers.Add(score);
        }

        // Requests fresh data once ten or fewer unused entries remain: with 50 pooled and 40 used,
        // 40 >= 40 triggers. A non-empty pool of 10 or fewer triggers on every call.
        if ((usedPlayers.Count) >= (allPlayerData.Count - 10) && allPlayerData.Count > 0)
        {
            MultiplayerController.GetAllDataForTier(true, false);
        }
    }
}
