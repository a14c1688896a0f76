/*
 * Serialized tuning for versus bets, where GetAIBetRange picks the opponent's bet range from the
 * rating gap.
 */
using System;
using UnityEngine;

[Serializable]
public class VersusBetData
{
    public IntRange ratingRange;

    public IntRange betRange;

    public IntRange playerBetterBetRange;

    public IntRange opponentBetterBetRange;

    public IntRange ratingsCloseBetRange;

    public int ratingsCloseLimit;

    public int buttonDelta;

    public int maxBetChangeCount;

    public IntRange allowedChange;

    /// <summary>
    /// Closeness is checked first: ratings 1000 and 980 with ratingsCloseLimit 50 give
    /// ratingsCloseBetRange; with a limit of 10 the player is ahead, giving playerBetterBetRange.
    /// </summary>
    public IntRange GetAIBetRange(int playerRating, int replayRating)
    {
        if (Mathf.Abs(playerRating - replayRating) <= ratingsCloseLimit)
        {
            return ratingsCloseBetRange;
        }
        if (playerRating > replayRating)
        {
            return playerBetterBetRange;
        }
        return opponentBetterBetRange;
    }
}
