/*
 * Serializable pairing of a versus tier with a race requirement.
 */
using System;

[Serializable]
public class VersusVisibilityData
{
    public int tier;

    public int reqRace;
}
