/*
 * Progressable group of ModifiedRaceData races whose default name and description keys are the
 * restriction map labels.
 */
using System;

[Serializable]
public class ModifiedRaceGroup : ProgressableRaceGroup<ModifiedRaceData>
{
	public override string DefaultNameId => "map_label_restriction";

	public override string DefaultDescriptionId => "map_desc_restriction";
}
