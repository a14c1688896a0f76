/*
 * Holds the six stages of one upgrade type and works out how stats change between stages. The
 * parameterless constructor fills every slot with an empty Upgrade, and the typed constructor
 * builds on it. DifferenceBetween subtracts two running sums of stage stat changes.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("upgradeGroup")]
public class UpgradeGroup
{
    public const int StageCount = 6;

    [XmlAttribute("type")]
    public UpgradeType type;
    public Upgrade[] upgrades;

    public UpgradeGroup()
    {
        upgrades = new Upgrade[StageCount];
        for (int i = 0; i < upgrades.Length; i++)
        {
            upgrades[i] = new Upgrade();
        }
    }

    public UpgradeGroup(UpgradeType type) : this()
    {
        this.type = type;
    }

    // Stat change of going from stage startLevel to stage endLevel; negative when going down.
    public StatGroup DifferenceBetween(int startLevel, int endLevel)
    {
        return SumUpTo(endLevel) + SumUpTo(startLevel) * -1;
    }

    StatGroup SumUpTo(int level)
    {
        StatGroup sum = new StatGroup();
        // Stage 0 is never added, so it acts as the base, and levels above 5 stop at the last
        // stage. For example, DifferenceBetween(1, 3) is the sum of stages 1 to 3 minus stage 1,
        // which leaves stages 2 and 3.
        for (int i = 1; i <= level && i < upgrades.Length; i++)
        {
            sum += upgrades[i].statChange;
        }
        return sum;
    }
}
