/*
 * Car definition read by XML serialization: base stats, purchase and delivery fields, rating,
 * decals, part groups, engine profiles and per-type upgrade groups. Only the raw upgrade array is
 * serialized, so Init has to be called afterwards to index it by UpgradeType; every upgrade lookup
 * here depends on that dictionary. Upgraded stats add each type's stat change from level 0 to its
 * chosen level onto the base stats.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Extensions.Printables;
using UnityEngine;

[Serializable]
[XmlType("car")]
public class CarData
{
	[XmlAttribute("id")]
	public string id = "0";
	public StatGroup stats = new StatGroup();
	[XmlElement("name")]
	public string displayName = "DefaultName";
	[XmlElement("model")]
	public string modelId = "0";
	[XmlElement("icon")]
	public string iconId;
	public bool buyable = false;
	public int tier = 0;
	public Price price;
	public bool upgradable = true;
	public int xpForBuying = 0;
	public int deliveryTime = 0;
	public int deliverySkipCost = 0;
	public int ratingBase = 0;
	public int ratingMax = 0;
	public DriveType driveType;
	[XmlArray("upgradeGroups")]
	public UpgradeGroup[] upgradeGroupsRaw = new UpgradeGroup[]{
		new UpgradeGroup(UpgradeType.Engine),
		new UpgradeGroup(UpgradeType.Turbo),
		new UpgradeGroup(UpgradeType.Intake),
		new UpgradeGroup(UpgradeType.Nitro),
		new UpgradeGroup(UpgradeType.Body),
		new UpgradeGroup(UpgradeType.Tires),
		new UpgradeGroup(UpgradeType.Gearbox)
	};
	[XmlIgnore]
	public Dictionary<UpgradeType, UpgradeGroup> upgradeGroups;
	public int[] colorIds = new int[1];
	public CarDecalData[] decals = new CarDecalData[]{ new CarDecalData() };
	[XmlArrayItem("engineProfile")]
	public EngineProfile[] engineProfiles = new EngineProfile[]{new EngineProfile(), new EngineProfile()};
	public CarPartGroupData[] partGroups = new CarPartGroupData[0];

	public void Init(){
		upgradeGroups = new Dictionary<UpgradeType, UpgradeGroup>();
		foreach(UpgradeGroup group in upgradeGroupsRaw){
			// Dictionary.Add throws on a repeated key, so each UpgradeType may appear only once in
			// upgradeGroupsRaw.
			upgradeGroups.Add(group.type, group);
		}
	}

	public int GetUpgradeRating(UpgradeType type, int level){
		// level indexes the upgrades array directly, so level 0 is its first entry and an
		// out-of-range level throws.
		return upgradeGroups[type].upgrades[level].rankModifier;
	}

	public Upgrade GetUpgrade(UpgradeType type, int upgradeLevel){
		return upgradeGroups[type].upgrades[upgradeLevel];
	}

	public StatGroup GetDifferenceBetweenUpgrades(UpgradeType upgradeType, int startLevel, int endLevel)
	{
		StatGroup stats = upgradeGroups[upgradeType].DifferenceBetween(startLevel, endLevel);
		return stats;
	}

	public StatGroup GetUpgradedStats(UpgradeVals upgradeLevels){
		StatGroup s = stats;
		// Walks every UpgradeType value, so each type needs a group, or the dictionary lookup
		// throws KeyNotFoundException.
		foreach(UpgradeType type in Enum.GetValues(typeof(UpgradeType))){
			s += upgradeGroups[type].DifferenceBetween(0, upgradeLevels[type]);
		}
		return s;
	}

	public int GetUpgradedRating(UpgradeVals upgradeLevels){
		int mod = 0;
		foreach(UpgradeType type in Enum.GetValues(typeof(UpgradeType))){
			// Adds only the chosen level's rankModifier, not those of the levels below it: base
			// 100 with the chosen engine upgrade worth 15 and the others worth 0 gives 115.
			mod += GetUpgrade(type, upgradeLevels[type]).rankModifier;
		}
		return ratingBase + mod;
	}

	public EngineProfile GetEngineProfile(int engineLevel){
		EngineProfile profile = null;
		// Scans from last to first and overwrites on each match, so the result is the lowest-index
		// profile whose upgradeLevel is within engineLevel, or null if none is. Example: profiles
		// at levels 0 and 3 with engineLevel 4 return the level-0 profile.
		for(int i = engineProfiles.Length-1; i >= 0; i--){
			if(engineProfiles[i].upgradeLevel <= engineLevel){
				profile = engineProfiles[i];
			}
		}
		return profile;
	}

	public CarDecalData GetCarDecal(string id){
		// First decal with a matching id, or null if none matches.
		return Array.Find(decals, (CarDecalData d) => d.decalId == id);
	}

	public CarDecalData GetDefaultCarDecal(){
		// Throws if the decals array is empty.
		return decals[0];
	}
		
	public bool IsDecalAvailable(string id){
		return Array.Exists(decals, (CarDecalData d) => d.decalId == id);
	}

	public string GetDefaultPartGroupId(){
		if (partGroups.Length > 0)
			return partGroups [0].id;

		return null;
	}

	public bool HasPartGroups(){
		return partGroups.Length > 0;
	}

	public override string ToString ()
	{
		return string.Format ("[CarData: id={0}, stats={1}, displayName={2}, modelId={3}, iconId={4}, buyable={5}, tier={6}, price={7}, colorIds={8}, engineProfiles={9}]", id, stats, displayName, modelId, iconId, buyable, tier, price, colorIds.ToPrintableString<int>(), engineProfiles.ToPrintableString<EngineProfile>());
	}
}
