/*
 * Map item of a tier's influence (ranking) races, with one checkbox per race of the group and a
 * check for each one already won.
 */
using UnityEngine;

public class RankingRaceMapItem : RaceMapItem
{
	private const string PrefabPath = "Prefabs/MapItems/RankingRaceMapItem";

	public CheckboxGroup checkboxes;

	public new static RankingRaceMapItem Create()
	{
		RankingRaceMapItem item = CreationHelper.Spawn<RankingRaceMapItem>(PrefabPath);
		item.type = Type.RaceInfluence;
		return item;
	}

	public override void Setup<T>(RaceGroup<T> raceGroup)
	{
		base.Setup(raceGroup);
		InfluenceRaceGroup group = (object)raceGroup as InfluenceRaceGroup;
		if (group != null)
		{
			checkboxes.Set(group.MaxStep, group.CurrentStep);
		}
	}
}
