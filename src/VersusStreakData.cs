/*
 * Per-tier streak rewards; VersusPane pays rewards[newStreak] in cash.
 */
using System;


[Serializable]
public class VersusStreakData
{
    public int tier;
    public int[] rewards;
}
