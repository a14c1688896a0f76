/*
 * Groups the power, weight, grip and gearbox displays and an optional rating display.
 * SetBoundsForTier reads a built-in table of ranges per tier and passes each range to its display.
 * Set forwards each stat to its display, and the rating methods do nothing when ratingDisplay is
 * unassigned.
 */
using UnityEngine;

public class StatDisplayGroup : MonoBehaviour {
	public StatDisplay power;
	public StatDisplay weight;
	public StatDisplay grip;
	public StatDisplay gearbox;
	public RatingDisplay ratingDisplay;

	/// <summary>
	/// Tier is 1-based: tier 3 reads bounds[2], giving power 435..740 and grip 3800..16000. A tier
	/// above the table's five entries returns and leaves the current bounds in place.
	/// </summary>
	public void SetBoundsForTier(int tier) {
		if(tier - 1 >= bounds.Length) {
			return;
		}
		
		StatDisplayBounds b = bounds[tier - 1];

		power.SetBounds(b.powerMin, b.powerMax);
		weight.SetBounds(b.weightMin, b.weightMax);
		grip.SetBounds(b.gripMin, b.gripMax);
		gearbox.SetBounds(b.gearboxMin, b.gearboxMax);
	}

	public void Set(StatGroup current) {
		power.Set(current.power);
		weight.Set(current.weight);
		grip.Set(current.grip);
		gearbox.Set(current.gearbox);
	}

	public void Set(StatGroup current, StatGroup change) {
		power.Set(current.power, change.power);
		weight.Set(current.weight, change.weight);
		grip.Set(current.grip, change.grip);
		gearbox.Set(current.gearbox, change.gearbox);
	}

	/// <summary>
	/// Unity's object truth test treats an unassigned or destroyed ratingDisplay as false, so the
	/// call is skipped.
	/// </summary>
	public void SetRating(int rating) {
		if(ratingDisplay) {
			ratingDisplay.Set(rating);
		}
	}

	public void SetRating(int oldRating, int newRating) {
		if(ratingDisplay) {
			ratingDisplay.Set(oldRating, newRating);
		}
	}

	public void SetRatingAnimated(int ratingFrom, int ratingTo) {
		if(ratingDisplay) {
			ratingDisplay.SetAnimated(ratingFrom, ratingTo);
		}
	}

	public void SetRatingAnimated(int ratingFrom, int ratingTo, int ratingNew) {
		if(ratingDisplay) {
			ratingDisplay.SetAnimated(ratingFrom, ratingTo, ratingNew);
		}
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}

	/// <summary>
	/// The field initial values are overwritten, because the constructor sets every field and the
	/// table builds each entry through it.
	/// </summary>
	class StatDisplayBounds {
		public int powerMin = 181;
		public int powerMax = 1350;
		public int weightMin = 1300;
		public int weightMax = 6063;
		public int gripMin = 3174;
		public int gripMax = 11950;
		public int gearboxMin = 50;
		public int gearboxMax = 520;

		public StatDisplayBounds(int powerMin, int powerMax, int weightMin, int weightMax, int gripMin, int gripMax, int gearboxMin, int gearboxMax) {
			this.powerMin = powerMin;
			this.powerMax = powerMax;
			this.weightMin = weightMin;
			this.weightMax = weightMax;
			this.gripMin = gripMin;
			this.gripMax = gripMax;
			this.gearboxMin = gearboxMin;
			this.gearboxMax = gearboxMax;
		}
	}

	/// <summary>
	/// Each entry takes a min and max per stat, in the order given by the comment below; entry 5
	/// (tier 5) has the widest grip range, 11000..93230.
	/// </summary>
	StatDisplayBounds[] bounds = new StatDisplayBounds[] {
		//power, weight, grip, gearbox
		new StatDisplayBounds(220, 390, 2250, 4000, 2250, 13000, 0, 550),
		new StatDisplayBounds(280, 515, 2250, 3500, 2800, 13000, 0, 690),
		new StatDisplayBounds(435, 740, 2100, 3600, 3800, 16000, 150, 690),
		new StatDisplayBounds(590, 920, 2300, 4000, 6900, 27000,100, 690),
		new StatDisplayBounds(950, 2050, 2300, 4000, 11000, 93230, 0, 700)
	};
}
