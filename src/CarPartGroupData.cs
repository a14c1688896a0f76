/*
 * Part group entry; CarModel spawns its path under "PartGroups/".
 */
using System;
using UnityEngine;

[Serializable]
public class CarPartGroupData
{
    public string id;

    public string path;

    public string displayName;

    public Price price;

    public Reward winReward;
}
