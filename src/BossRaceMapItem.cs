/*
 * Map entry for a boss race group that also shows the group's current boss completion as
 * checkboxes.
 */
using UnityEngine;

public class BossRaceMapItem : RaceMapItem {
    private const string PrefabPath = "Prefabs/MapItems/BossRaceMapItem";

    public CheckboxGroup checkboxes;

    public static BossRaceMapItem Create()
  => CreationHelper.Spawn<BossRaceMapItem>(PrefabPath);

    public override void Setup<BossRaceData>(RaceGroup<BossRaceData> raceGroup) {
        base.Setup(raceGroup);
        // The cast goes through object because a generic argument cannot be cast straight to the
        // concrete group type.
        var group = (object)raceGroup as BossRaceGroup;
        var completion = group.GetCurrentBossCompletion();
        checkboxes.Set(completion.totalSteps, completion.currentStep);
    }
}
