/*
 * Serializable wrapper holding a list of PlayFab leaderboard entries.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct PlayerLeaderboardEntries
    {
        public List<PlayerLeaderboardEntry> players;
    }
}
