/*
 * Adds nothing to RaceData and exists as its own serializable type.
 */
using System;

[Serializable]
public class ProgressableRaceData : RaceData
{
}
