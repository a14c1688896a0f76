/*
 * Bar under the race map. For an unlocked tier it describes the chosen race group's current race
 * and, for zone races, lets the player pick the rank; for a locked tier it shows the tier's boss.
 * Its buttons call the actions below by name, which hand back to MapPane.
 */
using System;
using UnityEngine;
using MIVEFEN.Localization;

public class RaceInfoBar : MonoBehaviour
{
	public MapPane control;

	public GameObject unlockedGroup;
	public TMLocalizedLabel nameDisplay;
	public TMLocalizedLabel descriptionDisplay;
	public RaceInfoDisplayGroup infoGroup;
	public GameObject rankGroup;
	public GameObject[] rankMarks;

	public GameObject lockedGroup;
	public TMLocalizedLabel lockedDisplay;
	public SpriteRenderer bossPic;

	public int currentTier;

	private Func<RaceData> currentRace;
	private ZoneRaceGroup zoneGroup;

	public void LoadRace<T>(RaceGroup<T> raceGroup) where T : RaceData, new()
	{
		currentRace = () => raceGroup.GetCurrentRace();
		zoneGroup = (object)raceGroup as ZoneRaceGroup;
		Refresh();
	}

	public void Refresh()
	{
		if (currentRace == null)
		{
			return;
		}
		RaceData race = currentRace();
		nameDisplay.Refresh(race.NameId);
		descriptionDisplay.Refresh(race.DescriptionId);
		infoGroup.SetInfo(race);

		rankGroup.SetActive(zoneGroup != null);
		if (zoneGroup != null)
		{
			for (int i = 0; i < rankMarks.Length; i++)
			{
				rankMarks[i].SetActive(i == (int)zoneGroup.Rank);
			}
		}
	}

	public void SetForUnlocked()
	{
		unlockedGroup.SetActive(true);
		lockedGroup.SetActive(false);
	}

	public void SetForLocked(int tier, string bossPicId)
	{
		unlockedGroup.SetActive(false);
		lockedGroup.SetActive(true);
		lockedDisplay.Refresh("map_tier_locked", tier.ToString());

		foreach (Transform t in bossPic.transform.GetComponentsInChildren<Transform>(true))
		{
			if (t != bossPic.transform)
			{
				Destroy(t.gameObject);
			}
		}
		GameObject boss = Instantiate(MenuSprites.GetBigCharacterGameObject(bossPicId));
		boss.transform.parent = bossPic.transform;
		boss.transform.localPosition = Vector3.zero;
	}

	void RookieAction()
	{
		control.ZoneRankChosen(ZoneRaceData.Rank.Rookie);
	}

	void AmateurAction()
	{
		control.ZoneRankChosen(ZoneRaceData.Rank.Amateur);
	}

	void ProAction()
	{
		control.ZoneRankChosen(ZoneRaceData.Rank.Pro);
	}

	void RaceAction()
	{
		control.RaceAction();
	}
}
