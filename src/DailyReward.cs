/*
 * One reward entry: its type, an id shown in text for non-currency types, and the amount.
 */
using UnityEngine;
using MIVEFEN.LitJson;
using System;

[Serializable]
public class DailyReward
{
	public DailyRewardType type;
	public string id;
	public int amount;

	public override string ToString ()
	{
		return string.Format ("Type: {0}, Id: {1}, Amount: {2}", type, id, amount);
	}
}
