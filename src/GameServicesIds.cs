/*
 * Maps each LeaderboardID to the string id sent to game services for that board. Of the enum's
 * eleven values, only empty_id has no entry, so indexing the map with it throws
 * KeyNotFoundException. The dictionary itself can still be changed at run time, even though the
 * field is readonly.
 */
using System.Collections.Generic;

public static class GameServicesIds
{
    // The game-services console ids of the best-time leaderboards; here each board goes by its own name.
    public static readonly Dictionary<LeaderboardID, string> leaderboardIDMap = new Dictionary<LeaderboardID, string>
    {
        { LeaderboardID.Tier_1_BestTimeQuarterMile, "Tier_1_BestTimeQuarterMile" },
        { LeaderboardID.Tier_1_BestTimeHalfMile, "Tier_1_BestTimeHalfMile" },
        { LeaderboardID.Tier_2_BestTimeQuarterMile, "Tier_2_BestTimeQuarterMile" },
        { LeaderboardID.Tier_2_BestTimeHalfMile, "Tier_2_BestTimeHalfMile" },
        { LeaderboardID.Tier_3_BestTimeQuarterMile, "Tier_3_BestTimeQuarterMile" },
        { LeaderboardID.Tier_3_BestTimeHalfMile, "Tier_3_BestTimeHalfMile" },
        { LeaderboardID.Tier_4_BestTimeQuarterMile, "Tier_4_BestTimeQuarterMile" },
        { LeaderboardID.Tier_4_BestTimeHalfMile, "Tier_4_BestTimeHalfMile" },
        { LeaderboardID.Tier_5_BestTimeQuarterMile, "Tier_5_BestTimeQuarterMile" },
        { LeaderboardID.Tier_5_BestTimeHalfMile, "Tier_5_BestTimeHalfMile" }
    };
}
