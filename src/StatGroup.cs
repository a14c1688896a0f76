/*
 * Holds six integer car stats that XmlSerializer reads from and writes to XML attributes. Groups
 * can be added together and scaled by an integer, field by field.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[Serializable]
public struct StatGroup
{
    /// <summary>
    /// DefaultValue(0) lets XmlSerializer omit an attribute whose value is 0, and a missing
    /// attribute leaves the field at 0.
    /// </summary>
    [XmlAttribute("power")]
    [DefaultValue(0)]
    public int power;

    [XmlAttribute("weight")]
    [DefaultValue(0)]
    public int weight;

    [XmlAttribute("grip")]
    [DefaultValue(0)]
    public int grip;

    [XmlAttribute("gearbox")]
    [DefaultValue(0)]
    public int gearbox;

    [XmlAttribute("nitroTime")]
    [DefaultValue(0)]
    public int nitroTime;

    [XmlAttribute("nitroPower")]
    [DefaultValue(0)]
    public int nitroPower;

    public StatGroup(int power, int weight, int grip, int gearbox, int nitroTime, int nitroPower)
    {
        this.power = power;
        this.weight = weight;
        this.grip = grip;
        this.gearbox = gearbox;
        this.nitroTime = nitroTime;
        this.nitroPower = nitroPower;
    }

    public override string ToString()
    {
        return string.Format("[StatGroup: power={0}, weight={1}, grip={2}, gearbox={3}, nitroTime={4}, nitroPower={5}]",
            power, weight, grip, gearbox, nitroTime, nitroPower);
    }

    /// <summary>
    /// Field-by-field sums; int overflow wraps unless the build checks arithmetic.
    /// </summary>
    public static StatGroup operator +(StatGroup stat1, StatGroup stat2)
    {
        return new StatGroup(
            stat1.power + stat2.power,
            stat1.weight + stat2.weight,
            stat1.grip + stat2.grip,
            stat1.gearbox + stat2.gearbox,
            stat1.nitroTime + stat2.nitroTime,
            stat1.nitroPower + stat2.nitroPower);
    }

    /// <summary>
    /// Scales every field: power 10 and grip 4 times 3 give 30 and 12. Only StatGroup * int is
    /// defined, so 3 * stat does not compile.
    /// </summary>
    public static StatGroup operator *(StatGroup stat, int number)
    {
        return new StatGroup(
            stat.power * number,
            stat.weight * number,
            stat.grip * number,
            stat.gearbox * number,
            stat.nitroTime * number,
            stat.nitroPower * number);
    }
}
