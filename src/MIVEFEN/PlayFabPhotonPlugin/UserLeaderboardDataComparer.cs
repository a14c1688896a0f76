/*
 * Orders leaderboard entries by value, highest first; entries with equal values compare as zero.
 */
using System.Collections.Generic;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    internal class UserLeaderboardDataComparer : IComparer<UserLeaderboardData>
    {
        public int Compare(UserLeaderboardData x, UserLeaderboardData y)
        {
            if (x.value > y.value) return -1;
            if (x.value < y.value) return 1;
            return 0;
        }
    }
}
