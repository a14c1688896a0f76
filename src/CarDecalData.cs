/*
 * Serializable decal entry holding its id, its price and a cash bonus.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class CarDecalData
{
	public string decalId = "1";
	public Price price;
    public int cashBonus;
}
