/*
 * Progressable race data that reports itself as the master variant.
 */
using System;
using UnityEngine;

//CLASS used to present master race and data
[Serializable]
public class MasterRaceData : ProgressableRaceData
{
    public override RaceVariant Variant
    {
        get { return RaceVariant.Master; }
    }
}
