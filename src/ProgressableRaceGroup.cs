/*
 * Tracks progress through the group's races as a step counter, saved and loaded as a plain number.
 */
using System;
using System.Xml.Serialization;

// Races run in order: each win advances to the next race until all are won.
[Serializable]
public class ProgressableRaceGroup<T> : RaceGroup<T> where T : RaceData, new()
{
    /// <summary>
    /// Not read from XML. Only LoadFromString and Advance set it.
    /// </summary>
    [XmlIgnore]
    public int CurrentStep { get; private set; }

    public int MaxStep
    {
        get { return races.Length; }
    }

    public bool IsCompleted()
    {
        return CurrentStep >= MaxStep;
    }

    public void Advance()
    {
        // Stops at MaxStep, so extra calls after completion change nothing.
        CurrentStep = Math.Min(CurrentStep + 1, MaxStep);
    }

    public override bool CanRace()
    {
        return base.CanRace() && !IsCompleted();
    }

    public override T GetCurrentRace()
    {
        // After completion, the last race is still returned. An empty group returns null.
        return races.Length > 0 ? races[Math.Min(CurrentStep, races.Length - 1)] : null;
    }

    public override string GetSaveString()
    {
        return CurrentStep.ToString();
    }

    public override void LoadFromString(string saveString)
    {
        int step;
        // Clamps into 0..MaxStep, and unparsable text gives 0. For example, "7" with five races
        // loads as 5.
        CurrentStep = int.TryParse(saveString, out step) ? Math.Max(0, Math.Min(step, MaxStep)) : 0;
    }
}
