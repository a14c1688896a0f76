/*
 * One of the tutorial's first races (GameData's tutorialData): the solo race has no opponent, the
 * first opponent race an easy one. It always reports the Tutorial variant.
 */
using System;

[Serializable]
public class TutorialRaceData : RaceData
{
    public override RaceVariant Variant
    {
        get
        {
            return RaceVariant.Tutorial;
        }
    }
}
