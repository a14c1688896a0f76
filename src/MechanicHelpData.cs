/*
 * One mechanic offer: premium price and races covered. The empty constructor lets serializers
 * create instances.
 */
using UnityEngine;

[System.Serializable]
public class MechanicHelpData
{
	public int premiumCost;
	public int raceCount;

	public MechanicHelpData()
	{
	}

	public MechanicHelpData(int premiumCost, int raceCount)
	{
		this.premiumCost = premiumCost;
		this.raceCount = raceCount;
	}
}
