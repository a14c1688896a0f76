/*
 * Serializable record of one leaderboard entry, where pos is zero-based and isLocal marks the
 * local player.
 */
using System;
using UnityEngine;

[Serializable]
public class VersusLeaderboardPlayer
{
	public string id;

	public string facebookId;

	public int pos;

	public string name;

	public int points;

	public bool isLocal;
}
