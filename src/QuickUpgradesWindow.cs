/*
 * Lets the player choose which unlocked level of seven upgrade types the current car uses before
 * racing. Init builds, once, a column of six level items under each slot anchor. Refresh reads the
 * car's upgrade statuses to enable levels, move each dot to the used level, and update stats,
 * rating, difficulty and the race button. Show calls RecordPreRaceUpgrades and turns automatic
 * fitting off; Hide calls RestorePreRaceUpgrades and turns it back on.
 */
using System.Collections.Generic;
using MIVEFEN.Localization;
using UnityEngine;

public class QuickUpgradesWindow : Window, IEscapeBackable
{
	private const string ItemPrefabPath = "Prefabs/QuickUpgradesWindowItem";

	public StatDisplayGroup statGroup;

	public Transform[] slots;

	public Transform[] dots;

	public float itemHeight = 70f;

	public TextMesh requirementDisplay;

	private UpgradeType[] upgradeOrder = new UpgradeType[]
	{
		UpgradeType.Tires,
		UpgradeType.Nitro,
		UpgradeType.Intake,
		UpgradeType.Engine,
		UpgradeType.Gearbox,
		UpgradeType.Turbo,
		UpgradeType.Body
	};

	public Dictionary<UpgradeType, QuickUpgradesWindowItem[]> items = new Dictionary<UpgradeType, QuickUpgradesWindowItem[]>();

	private int reqRating;

	private PlayerCar currentCar;

	public RaceButton raceButton;

	private bool initialized;

	private int tier;

	private int targetTime;

	public TMLocalizedLabel difficultyDisplay;

	public SpriteRenderer difficultyPic;

	public void Init()
	{
		if (!initialized)
		{
			Transform transform = base.transform;
			for (int i = 0; i < upgradeOrder.Length; i++)
			{
				// Levels 0 to 5 per type; slots and dots are indexed in upgradeOrder's order.
				items.Add(upgradeOrder[i], new QuickUpgradesWindowItem[6]);
				for (int j = 0; j < 6; j++)
				{
					Vector3 position = slots[i].position;
					// Each level sits one itemHeight lower, so with 70 level 3 is 210 below its
					// slot, and z+1 places it behind the slot.
					position.y -= itemHeight * (float)j;
					position.z += 1f;
					QuickUpgradesWindowItem quickUpgradesWindowItem = CreationHelper.SpawnLocal<QuickUpgradesWindowItem>("Prefabs/QuickUpgradesWindowItem", transform);
					quickUpgradesWindowItem.transform.position = position;
					quickUpgradesWindowItem.Setup(this, upgradeOrder[i], j);
					items[upgradeOrder[i]][j] = quickUpgradesWindowItem;
				}
			}
			initialized = true;
		}
	}

	public void SetReqRating(int rating)
	{
		requirementDisplay.text = rating.ToString();
		reqRating = rating;
	}

	public void SetTargetTime(int targetTime, int tier)
	{
		this.targetTime = targetTime;
		this.tier = tier;
	}

	public void Refresh()
	{
		currentCar = CarManager.Instance.CurrentPlayerCar;
		for (int i = 0; i < upgradeOrder.Length; i++)
		{
			CarUpgradeStatus carUpgradeStatus = currentCar.upgradeStatuses[upgradeOrder[i]];
			int usedLevel = carUpgradeStatus.UsedLevel;
			int unlockedLevel = carUpgradeStatus.UnlockedLevel;
			for (int j = 0; j < 6; j++)
			{
				// Level j is clickable when the unlocked level is at least j, so with unlocked
				// level 2, levels 0 to 2 are enabled.
				GetItem(upgradeOrder[i], j).SetClickable(unlockedLevel >= j);
			}
			dots[i].SetPositionY(GetItem(upgradeOrder[i], usedLevel).transform.position.y);
		}
		CarParams @params = currentCar.GetParams();
		statGroup.Set(@params.Stats);
		int rating = @params.Rating;
		statGroup.SetRating(rating);
		// Uses the tier and target time from SetTargetTime, so that must be called before Show for
		// a meaningful difficulty.
		RaceDifficulty raceDifficulty = RaceManager.Instance.CalcRelativeDifficultyByTime(tier, targetTime, @params.GetSimTime(false));
		difficultyPic.sprite = MenuSprites.Instance.GetDifficultySprite(raceDifficulty);
		difficultyDisplay.Refresh(GetDifficultyId(raceDifficulty));
		// Racing is allowed only when the car's rating does not exceed the required rating; with a
		// requirement of 500, a rating of 520 disables the button.
		raceButton.SetEnabled(reqRating >= rating);
	}

	private QuickUpgradesWindowItem GetItem(UpgradeType type, int level)
	{
		return items[type][level];
	}

	public void ItemClicked(UpgradeType type, int level)
	{
		// Applies the chosen level, then redraws so dots, stats and the race button reflect the
		// new rating.
		currentCar.SetUsedUpgradeStage(type, level);
		Refresh();
	}

	public override void Show()
	{
		base.Show();
		// Init runs after base.Show and returns at once on later calls because of the initialized
		// flag.
		Init();
		Refresh();
		EscapeButtonHandler.Register(this);
		CarManager.Instance.suppressAutomaticFitting = true;
		CarManager.Instance.RecordPreRaceUpgrades();
	}

	public override void Hide()
	{
		base.Hide();
		EscapeButtonHandler.Deregister(this);
		CarManager.Instance.suppressAutomaticFitting = false;
		CarManager.Instance.RestorePreRaceUpgrades();
	}

	public static string GetDifficultyId(RaceDifficulty raceDifficulty)
	{
		switch (raceDifficulty)
		{
		case RaceDifficulty.Easy:
			return "difficulty_easy";
		case RaceDifficulty.Challenging:
			return "difficulty_medium";
		case RaceDifficulty.Difficult:
			return "difficulty_hard";
		case RaceDifficulty.Impossible:
			return "difficulty_impossible";
		default:
			return "difficulty_easy";
		}
	}

	public void EscapeButtonAction()
	{
		Hide();
	}

	private void RaceAction()
	{
		MenuControl.instance.GoRace();
	}
}
