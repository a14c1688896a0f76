using System;
using System.ComponentModel;

// One race against a boss; picIdOverride names the boss (portrait and name art), and consecutive
// races with the same boss form that boss's steps.
[Serializable]
public class BossRaceData : RaceData
{
    [DefaultValue("")]
    public string entryTextId = string.Empty;
    [DefaultValue("")]
    public string picIdOverride = string.Empty;

    public override RaceVariant Variant
    {
        get { return RaceVariant.Boss; }
    }
}
