/*
 * Holds one group of races loaded through XML serialization, where the DefaultValue attributes let
 * fields equal to their defaults be left out of the written XML. Setup(tier) must run after
 * loading: it stamps the tier on the group and on each race and hands every race the group's
 * default name and description ids. The first race stands for the whole group as its current race
 * and its variant, and an empty group cannot be raced.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

// The races of one kind in one tier, with the map item's placement and art.
[Serializable]
public class RaceGroup<T> where T : RaceData, new()
{
    [XmlArrayItem("race")]
    public T[] races = new T[0];

    public Vector2 mapPosition;
    [DefaultValue(1f)]
    public float mapScale = 1f;
    [DefaultValue("")]
    public string mapNameId = string.Empty;
    [DefaultValue("")]
    public string mapPicId = string.Empty;
    [DefaultValue(true)]
    public bool isUnlocked = true;

    [XmlIgnore]
    public int Tier { get; private set; }

    public virtual string DefaultNameId
    {
        get { return string.Empty; }
    }

    public virtual string DefaultDescriptionId
    {
        get { return string.Empty; }
    }

    public virtual string MapNameId
    {
        get { return !string.IsNullOrEmpty(mapNameId) ? mapNameId : DefaultNameId; }
    }

    public virtual string MapPicId
    {
        get { return mapPicId; }
    }

    public RaceVariant Variant
    {
        // With no races, a new T is built only to read the variant its type reports.
        get { return races.Length > 0 ? races[0].Variant : new T().Variant; }
    }

    public virtual void Setup(int tier)
    {
        Tier = tier;
        foreach (T race in races)
        {
            race.Tier = tier;
            race.SetDefaultStrings(DefaultNameId, DefaultDescriptionId);
        }
    }

    public virtual bool CanRace()
    {
        return isUnlocked && races.Length > 0;
    }

    public virtual T GetCurrentRace()
    {
        return races.Length > 0 ? races[0] : null;
    }

    public virtual string GetSaveString()
    {
        return string.Empty;
    }

    public virtual void LoadFromString(string saveString)
    {
    }
}
