/*
 * Serializable group of LimitedRaceData whose default name and description use the limited-race
 * text ids.
 */
using System;

[Serializable]
public class LimitedRaceGroup : ProgressableRaceGroup<LimitedRaceData>
{
    public override string DefaultNameId
    {
        get { return "map_label_limited"; }
    }

    public override string DefaultDescriptionId
    {
        get { return "map_desc_limited"; }
    }
}
