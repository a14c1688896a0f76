/*
 * A gear table for one engine upgrade level, read from XML, in which each gear carries its RPM
 * marks and the speed range it covers.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class EngineProfile
{
	[XmlAttribute("upgradeLevel")]
	public int upgradeLevel;
	[XmlArray("gears")]
	[XmlArrayItem("gear")]
	public GearData[] gearData = new GearData[0];

	/// <summary>
	/// Zero when the profile has no gears, since the array starts out empty.
	/// </summary>
	public int GearCount { get { return gearData.Length; } }

	public override string ToString() {
		// Gives e.g. "[EngineProfile: upgradeLevel=2, gears=5]".
		return string.Format("[EngineProfile: upgradeLevel={0}, gears={1}]", upgradeLevel, GearCount);
	}

	[Serializable]
	public class GearData
	{
		[XmlAttribute("minRPM")] public int minRPM;
		[XmlAttribute("earlyRPM")] public int EarlyRPM;
		[XmlAttribute("goodRPM")] public int GoodRPM;
		[XmlAttribute("perfectRPM")] public int PerfectRPM;
		[XmlAttribute("overRPM")] public int OverRPM;
		[XmlAttribute("maxRPM")] public int maxRPM;
		// speeds in hundredths of a mile per hour
		[XmlAttribute("minSpeed")] public int minSpeed;
		[XmlAttribute("maxSpeed")] public int maxSpeed;
	}
}
