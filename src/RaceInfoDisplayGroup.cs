/*
 * Facts of one race: distance, cash reward, fuel cost and how hard it is for the player's current
 * car.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class RaceInfoDisplayGroup : MonoBehaviour
{
	public SpriteRenderer distancePic;
	public TextMesh rewardDisplay;
	public TextMesh fuelCostDisplay;
	public SpriteRenderer difficultyPic;
	public TMLocalizedLabel difficultyDisplay;

	/// <summary>
	/// Fills every display from the one race; the difficulty compares the race's target time with
	/// the current car's simulated quarter-mile time at the race's tier.
	/// </summary>
	public void SetInfo(RaceData raceData)
	{
		distancePic.sprite = MenuSprites.Instance.GetDistanceSprite(raceData.distance);
		// The n0 format adds group separators and drops decimals, with the separator symbols taken
		// from FormatHelper.numberFormatter.
		rewardDisplay.text = raceData.winReward.Cash.ToString("n0", FormatHelper.numberFormatter);
		fuelCostDisplay.text = raceData.fuelCost.ToString();

		PlayerCar car = CarManager.Instance.CurrentPlayerCar;
		// With no current car the race is shown as Impossible and no time is simulated.
		RaceDifficulty difficulty = car == null ? RaceDifficulty.Impossible :
			RaceManager.Instance.CalcRelativeDifficultyByTime(raceData.Tier, raceData.targetTime, car.GetSimdQuarterTime());
		difficultyPic.sprite = MenuSprites.Instance.GetDifficultySprite(difficulty);
		difficultyDisplay.Refresh(QuickUpgradesWindow.GetDifficultyId(difficulty));
	}
}
