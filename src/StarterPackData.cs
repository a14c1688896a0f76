/*
 * Serializable setup for one starter pack: eligibility conditions, an optional car, up to two
 * currency rewards, unlimited fuel, and the discount and timing values. The Has predicates report
 * which contents are present. A pack counts as consumable only when it has neither a car nor
 * unlimited fuel.
 */
using System;
using UnityEngine;

[Serializable]
public class StarterPackData {
	public string id;
	public int tier;
	public bool needsCarFromCurrentTier;
	public bool playerHasEndlessEnergy;
	public bool needsCashSpent;
	public float needsCashSpentMoreThanAmount;
	public string carId;
	public CurrencyPack currency1;
	public CurrencyPack currency2;
	public bool hasUnlimitedFuel;
	public int discountPercent;
	public float referenceCost;
	public int time;

	public bool HasCar() {
		return !string.IsNullOrEmpty(carId);
	}

	public bool HasUnlimitedFuel() {
		return hasUnlimitedFuel;
	}

	/// <summary>
	/// A currency reward counts as present only when it exists and has a non-empty picId, so an
	/// amount without a picId is ignored.
	/// </summary>
	public bool HasCurrency1() {
		return currency1 != null && !string.IsNullOrEmpty(currency1.picId);
	}

	public bool HasCurrency2() {
		return currency2 != null && !string.IsNullOrEmpty(currency2.picId);
	}

	public bool IsConsumable() {
		return !HasCar() && !HasUnlimitedFuel();
	}

	[Serializable]
	public class CurrencyPack {
		public string picId;
		public CurrencyType type;
		public int amount;

		/// <summary>
		/// Cash gives a cash reward; any other currency type gives premium.
		/// </summary>
		public Reward GetReward() {
			return type != CurrencyType.Cash ? Reward.WithPremium(amount) : Reward.WithCash(amount);
		}
	}
}
