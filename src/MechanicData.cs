/*
 * Serializable mechanic settings: boost offers read as XML helpData items, plus refill cost, help
 * power percent and fuel-per-ad values.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class MechanicData
{
	[XmlArrayItem("helpData")]
	public MechanicHelpData[] boosts = new MechanicHelpData[0];
	public int fullRefillCost = 6;
	public int helpPowerMultiplierPercent = 105;
	public int fuelPerVidAd = 1;
}
