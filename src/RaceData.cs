/*
 * Describes one race for XML serialization: distance, rewards, allowed tiers, fuel cost, text IDs
 * and an optional opponent. Virtual members let subclasses change the opponent, variant, rating
 * and car rules.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class RaceData {
	public RaceDistance distance;

	public Reward winReward;
	public Reward loseReward;

	public string allowedTiers;

	[DefaultValue(null)]
	public string customRewards;

	[DefaultValue("")] // must be set using GameData foreach race data
	public string nameId = string.Empty;

	[DefaultValue("")]
	public string descriptionId = string.Empty;

	string defaultNameId;
	string defaultDescId;

	public int fuelCost = 1;

	public int idealStartCashBonus;
	public int idealShiftCashBonus;
	public int targetTime;

	[XmlElement(IsNullable = true)] // a solo race's opponent is nil
	public Opponent opponent = new Opponent();

	[DefaultValue(null)]
	public int? mapTierOverride;

	public RaceData() {

	}

	[XmlIgnore]
	public virtual int DifficultyRating {
		// A race with no opponent rates 0.
		get {
			return opponent == null ? 0 : opponent.rating;
		}
	}

	[XmlIgnore]
	public int Tier {
		get;
		set;
	}

	/// <summary>
	/// Falls back to the defaults given through SetDefaultStrings when no ID is serialized.
	/// </summary>
	public string NameId {
		get {
			return !string.IsNullOrEmpty(nameId) ? nameId : defaultNameId;
		}
	}

	public string DescriptionId {
		get {
			return !string.IsNullOrEmpty(descriptionId) ? descriptionId : defaultDescId;
		}
	}

	public bool IsTierAllowed(string tier) {
		// Empty allows every tier; otherwise it is a substring check, so "2;3" allows "3".
		return string.IsNullOrEmpty(allowedTiers) || allowedTiers.Contains(tier);
	}

	public virtual bool IsCarValid(CarParams carParams) {
		CarData carData = CarManager.Instance.GetCar(carParams.id);
		return IsTierAllowed(carData.tier.ToString());
	}

	public virtual int GetHighestAllowedCarTier() {
		// Parses ';'-separated tiers and returns the largest, e.g. "1;3;2" gives 3; with no list,
		// 5 is returned.
		if(!string.IsNullOrEmpty(allowedTiers)) {
			int[] tiers = Helper.ParseStringToIntArray(allowedTiers, ';');
			int highTier = tiers[0];
			for(int i = 0; i < tiers.Length; i++) {
				if(tiers[i] > highTier) {
					highTier = tiers[i];
				}
			}
			return highTier;
		}

		return 5;
	}

	public virtual Opponent GetOpponent() {
		return opponent;
	}

	public void SetDefaultStrings(string nameId, string descId) {
		defaultNameId = nameId;
		defaultDescId = descId;
	}

	public virtual RaceVariant Variant {
		get {
			return RaceVariant.Influence;
		}
	}

	/// <summary>
	/// A shallow copy, except that the opponent is cloned too, so edits to it don't reach the
	/// original.
	/// </summary>
	public RaceData Clone() {
		RaceData clone = this.MemberwiseClone() as RaceData;
		clone.opponent = clone.opponent.Clone();
		return clone;
	}

	public T Clone<T>() where T : RaceData {
		T clone = this.MemberwiseClone() as T;
		// Unlike Clone, this version accepts a null opponent, as in solo races.
		if(clone.opponent != null) {
			clone.opponent = clone.opponent.Clone();
		}
		return clone;
	}

	public override string ToString() {
		return string.Format("[RaceData: distance={0}, Tier={1}, Variant={2}]", distance, Tier, Variant);
	}
}
