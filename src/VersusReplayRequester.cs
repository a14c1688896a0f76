/*
 * Starts a PlayFab player fetch and returns a VersusReplayResult at once, so the caller polls
 * IsFinished. A coroutine gives the fetch five seconds and marks the result timed out if no
 * players arrive. Each returned player becomes a VersusReplay or, when its game data is empty or
 * does not parse, an entry in invalidReplayPlayerIds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVEFEN.PlayFabPhotonPlugin;
using Extensions.Printables;

public class VersusReplayRequester : MonoBehaviour
{
    public VersusReplayResult SearchForReplays(int rating, VersusSearchData searchCondition)
    {
        VersusReplayResult result = new VersusReplayResult();

        // A null condition returns an already finished result carrying an error, and no coroutine
        // starts.
        if (searchCondition == null)
        {
            result.error = "No search condition";
            return result;
        }
        result.searchCondition = searchCondition;
        StartCoroutine(SearchForReplays(result));

        return result;
    }

    private IEnumerator<object> SearchForReplays(VersusReplayResult req)
    {
        // Two draws, each with its own rating range and count, are requested in one call;
        // req.SetPlayers receives the combined list.
        PlayFabManager.Instance.GetPlayers(req.searchCondition.firstDrawRange, req.searchCondition.firstDrawCount, req.searchCondition.secondDrawRange, req.searchCondition.secondDrawCount, req.SetPlayers);

        var timeout = 5f;
        while(!req.hasReceivedPlayers && timeout >= 0)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }

        // The loop also ends once players arrive, so timeout is negative only when five seconds
        // passed first.
        var timedOut = timeout < 0;
        if (timedOut)
        {
            req.ForceTimeout();
        }
    }
}

[Serializable]
public class VersusReplayResult
{
    public VersusSearchData searchCondition;

    public bool hasReceivedPlayers = false;
    public List<string> invalidReplayPlayerIds = new List<string>();
    public List<VersusReplay> replays = new List<VersusReplay>();
    public string error = null;

    int receivedReplayCount = 0;
    int expectedReplayCount = 0;

    public void SetPlayers(List<PlayerGameData> players)
    {
        // After a timeout has set the error, a late player list is ignored.
        if (HasError())
            return;

        hasReceivedPlayers = true;
        if (players == null)
        {
            error = "Error at receiving players";
            return;
        }
        // Processing is synchronous, so both counts match when the loop ends; an empty list leaves
        // both at 0 and the result finished with no replays.
        expectedReplayCount = players.Count;
        foreach (PlayerGameData player in players)
        {
            AddReplay(player);
        }
    }

    void AddReplay(PlayerGameData player)
    {
        var gameData = player.game;
        var playfabId = player.playerData.playfabId;
        var facebookInfo = player.playerData.facebookInfo;
        var facebookId = facebookInfo == null ? null : player.playerData.facebookInfo.FacebookId;
        // Empty or unparsable game data records the PlayFab id as invalid instead of adding a
        // replay.
        if (string.IsNullOrEmpty(gameData))
        {
            invalidReplayPlayerIds.Add(playfabId);
        }
        else
        {
            SimCarReplay replay = SimCarReplay.FromJson(gameData);
            if (replay == null)
            {
                invalidReplayPlayerIds.Add(playfabId);
            }
            else
            {
                var versusReplay = new VersusReplay();
                versusReplay.replay = replay;
                versusReplay.facebookId = facebookId;
                versusReplay.playfabId = playfabId;
                // The Facebook full name replaces the name stored in the replay.
                if(facebookInfo != null)
                {
                    replay.playerName = facebookInfo.FullName;
                }
                replays.Add(versusReplay);
            }
        }
        // Counted for valid and invalid players alike, so IsFinished compares against every player
        // returned.
        receivedReplayCount++;
    }

    public void ForceTimeout()
    {
        error = "timed out";
    }

    public bool HasError()
    {
        return !string.IsNullOrEmpty(error);
    }

    public bool IsFinished()
    {
        return HasError() ||
            hasReceivedPlayers && expectedReplayCount == receivedReplayCount;

    }

    public override string ToString()
    {
        // The count is printed as expected before received, e.g. 5/3.
        return string.Format("[VersusReplayRequest: hasReceivedPlayers={0},\nplayerIds={1},\ninvalidReplayPlayerIds={2},\nreplays={3},\nreplayCount={6}/{5},\nerror={4}",
            hasReceivedPlayers,
            replays.ToPrintableString(r => r.playfabId),
            invalidReplayPlayerIds.ToPrintableString(),
            replays.ToPrintableString(r => r.replay.playerName + " | " + r.replay.rating + " | " + r.replay.time, Extensions.Printables.PrintDir.Vertical),
            error,
            receivedReplayCount,
            expectedReplayCount
            );
    }

}
