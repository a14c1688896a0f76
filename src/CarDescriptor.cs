/*
 * Describes one configured car by id, upgrade levels, colors, decal, part group and boost flag;
 * the DefaultValue attributes let the XML serializer leave out fields that still hold their
 * defaults.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CarDescriptor
{
	[XmlAttribute]
	public string id;
	public UpgradeVals upgrades;
	[DefaultValue(0)]
	public int colorId;
	[DefaultValue(0)]
	public int decalColorId;
	[DefaultValue("1")]
	public string decalId = "1";
	[DefaultValue("")]
	public string partGroupId = string.Empty;
	[DefaultValue(false)]
	public bool usesBoost; // Not an upgrade


	public bool IsValid ()
	{
		return !string.IsNullOrEmpty (id);
	}

	public bool IsSame (CarDescriptor other)
	{
		// Upgrade levels are not compared, so descriptors that differ only in upgrades count as
		// the same.
		return id == other.id
			&& colorId == other.colorId
			&& decalId == other.decalId
			&& decalColorId == other.decalColorId
			&& partGroupId == other.partGroupId
			&& usesBoost == other.usesBoost;
	}
}
