/*
 * Serializable group of influence races placed at a fixed map position, with influence label and
 * description ids. RefreshNames copies each race's name for the chosen language into its
 * opponent's name. Once the last step is reached, the map picture id gains an "_end" suffix.
 */
using System;
using UnityEngine;

[Serializable]
public class InfluenceRaceGroup : ProgressableRaceGroup<InfluenceRaceData> {
  public InfluenceRaceGroup() {
    this.mapPosition = new Vector2(200, -50);
  }

  public void RefreshNames(string langId) {
    foreach (InfluenceRaceData r in races) {
      // Any id other than "ko" or "jp" falls back to defaultName.
      r.opponent.name = langId == "ko" ? r.koName :
        langId == "jp" ? r.jpName : r.defaultName;
    }
  }

  public override string MapPicId {
    get {
      if (CurrentStep == MaxStep) {
        return base.MapPicId + "_end";
      }
      else {
        return base.MapPicId;
      }
    }
  }

  public override string DefaultNameId {
    get {
      return "map_label_influence";
    }
  }

  public override string DefaultDescriptionId {
    get {
      return "map_desc_influence";
    }
  }
}
