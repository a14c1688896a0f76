/*
 * Serializable influence race that holds opponent names in three languages and reports the
 * Influence variant.
 */
using System;

[Serializable]
public class InfluenceRaceData : ProgressableRaceData {
  public string defaultName = string.Empty;
  public string koName = string.Empty;
  public string jpName = string.Empty;

  public override RaceVariant Variant {
    get {
      return RaceVariant.Influence;
    }
  }
}
