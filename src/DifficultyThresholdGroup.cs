using System;
using System.Xml.Serialization;

[Serializable]
public class DifficultyThresholdGroup
{
    [XmlAttribute("tier")]
    public int tier;
    // Margins in ms by which the target time must beat the player's time for each difficulty.
    [XmlAttribute("easy")]
    public float easyTime;
    [XmlAttribute("challenging")]
    public float challengingTime;
    [XmlAttribute("hard")]
    public float hardTime;

    public DifficultyThresholdGroup()
    {
    }

    public DifficultyThresholdGroup(int tier, float easyTime, float challengingTime, float hardTime)
    {
        this.tier = tier;
        this.easyTime = easyTime;
        this.challengingTime = challengingTime;
        this.hardTime = hardTime;
    }
}
