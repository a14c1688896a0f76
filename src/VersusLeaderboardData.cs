/*
 * Serialized settings for one leaderboard tier: its id, its tier number and the player counts for
 * the top, above and below sections.
 */
using System;

[Serializable]
public class VersusLeaderboardData
{
	public string id;

	public int tier;

	public int displayPlayersTopCount;

	public int displayPlayersAboveCount;

	public int displayPlayersBelowCount;
}
