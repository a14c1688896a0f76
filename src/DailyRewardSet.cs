/*
 * A named list of daily rewards, indexed by the day's position in the month's claims.
 */
using UnityEngine;
using MIVEFEN.LitJson;
using System;

[Serializable]
public class DailyRewardSet
{
	public string id;
	public DailyReward[] dailyRewards;
}
