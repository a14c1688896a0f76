/*
 * Groups master races and supplies the localization keys for their default name and description.
 */
using UnityEngine;
using System;

//class for grougping
[Serializable]
public class MasterRaceGroup : ProgressableRaceGroup<MasterRaceData>
{
    public override string DefaultNameId
    {
        get { return "map_label_master"; }
    }

    public override string DefaultDescriptionId
    {
        get { return "map_desc_master"; }
    }
}
