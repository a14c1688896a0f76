/*
 * Serializable leaderboard row; ToLeaderboardPlayers converts these into VersusLeaderboardPlayer.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct PlayerLeaderboardData
    {
        public int position;
        public int score;
        public PlayerData playerData;
    }
}
