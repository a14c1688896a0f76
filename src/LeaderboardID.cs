/// <summary>
/// Ten best-time boards, one quarter-mile and one half-mile board for each of five tiers, plus
/// empty_id, which GameServicesIds leaves unmapped.
/// </summary>
public enum LeaderboardID
{
    Tier_1_BestTimeQuarterMile,
    Tier_1_BestTimeHalfMile,
    Tier_2_BestTimeQuarterMile,
    Tier_2_BestTimeHalfMile,
    Tier_3_BestTimeQuarterMile,
    Tier_3_BestTimeHalfMile,
    Tier_4_BestTimeQuarterMile,
    Tier_4_BestTimeHalfMile,
    Tier_5_BestTimeQuarterMile,
    Tier_5_BestTimeHalfMile,
    empty_id
}
