/*
 * Setup splits the races into boss runs, storing each boss's first race index and race count. The
 * step-based members then map the group's current step onto a boss and a position within it.
 * Before Setup the arrays are empty, so lookups fall back to boss 0 and mapPicId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

// A tier's bosses, raced in order; each boss is the run of consecutive races sharing its pic id.
[Serializable]
public class BossRaceGroup : ProgressableRaceGroup<BossRaceData>
{
    [XmlIgnore]
    public string[] bossPicIds = new string[0];
    /// <summary>
    /// Parallel arrays built by Setup, with one entry per boss: the index of its first race and its
    /// number of races.
    /// </summary>
    int[] bossFirstRace = new int[0];
    int[] bossRaceCount = new int[0];

    public override void Setup(int tier)
    {
        base.Setup(tier);
        List<string> ids = new List<string>();
        List<int> firsts = new List<int>();
        List<int> counts = new List<int>();
        for (int i = 0; i < races.Length; i++)
        {
            // Races without their own pic id count as the group's map boss.
            string id = !string.IsNullOrEmpty(races[i].picIdOverride) ? races[i].picIdOverride : mapPicId;
            // Only a change of id starts a new boss, so an id that returns after a different boss
            // forms a separate boss.
            if (ids.Count == 0 || ids[ids.Count - 1] != id)
            {
                ids.Add(id);
                firsts.Add(i);
                counts.Add(0);
            }
            counts[counts.Count - 1]++;
        }
        bossPicIds = ids.ToArray();
        bossFirstRace = firsts.ToArray();
        bossRaceCount = counts.ToArray();
    }

    public int CurrentTotalStep
    {
        get { return CurrentStep; }
    }

    public int CurrentBoss
    {
        get { return GetBossForStep(CurrentStep); }
    }

    public int LastBoss
    {
        // At step 0 this asks for step -1, which GetBossForStep maps to boss 0.
        get { return GetBossForStep(CurrentStep - 1); }
    }

    public BossCompletion GetCurrentBossCompletion()
    {
        return GetCompletion(CurrentStep);
    }

    public BossCompletion GetLastBossCompletion()
    {
        // Max keeps step 0 from becoming -1, so before any win this reports the first boss.
        return GetCompletion(Math.Max(CurrentStep - 1, 0));
    }

    public override string MapPicId
    {
        get { return bossPicIds.Length > 0 ? bossPicIds[CurrentBoss] : mapPicId; }
    }

    public string MainBossMapPicId
    {
        get { return bossPicIds.Length > 0 ? bossPicIds[bossPicIds.Length - 1] : mapPicId; }
    }

    public override string DefaultNameId
    {
        get { return "map_label_boss"; }
    }

    public override string DefaultDescriptionId
    {
        get { return "map_desc_boss"; }
    }

    int GetBossForStep(int step)
    {
        int boss = 0;
        // Scans for the last boss whose first race is at or before step. Example: with firsts
        // {0,3,5}, step 4 gives boss 1; a negative step gives 0.
        while (boss + 1 < bossFirstRace.Length && bossFirstRace[boss + 1] <= step)
        {
            boss++;
        }
        return boss;
    }

    BossCompletion GetCompletion(int step)
    {
        if (bossFirstRace.Length == 0)
        {
            return new BossCompletion(0, 0);
        }
        int boss = GetBossForStep(step);
        // Example: with firsts {0,3,5} and counts {3,2,1}, step 4 gives boss 1 at 1 of 2. Min caps
        // the value at the count, so step 7 gives boss 2 at 1 of 1.
        return new BossCompletion(Math.Min(step - bossFirstRace[boss], bossRaceCount[boss]), bossRaceCount[boss]);
    }
}
