/*
 * Serializable race data type that adds no members to RestrictionRaceData.
 */
using System;

[Serializable]
public class ModifiedRaceData : RestrictionRaceData
{
}
