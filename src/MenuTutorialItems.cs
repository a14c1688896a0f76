/*
 * Shows or hides tutorial hint objects in the menus according to TutorialManager's upgrade step
 * and main tutorial step. Awake publishes the component in a static field. Start applies the
 * current state and subscribes Refresh to StepChangedEvent, and OnDestroy unsubscribes it. Refresh
 * hides a fixed set of hints, then turns on only those the current step calls for.
 * SetForRaceWillStart moves the race-cost hint onto an active slot and hides the go-race hint.
 */
using System;
using UnityEngine;

public class MenuTutorialItems : MonoBehaviour
{
	public static MenuTutorialItems instance;

	public GameObject dealerGoBack;

	public GameObject dealerCarSwitch;

	public GameObject dealerColorSwitch;

	public GameObject dealerBuy;

	public GameObject goMap;

	public GameObject goRace;

	public GameObject raceCosts;

	public GameObject getMoneyForUpgrades;

	public GameObject goUpgrades;

	public GameObject mapBack;

	public GameObject customizeColor;

	public GameObject customizeDecal;

	public GameObject customizeBuy;

	public GameObject customizeLeave;

	public GameObject mechanicBuy;

	public GameObject mechanicLeave;

	public GameObject upgradeBuy;

	public GameObject upgradeEngine;

	public GameObject upgradeChange;

	public GameObject upgradeLeave;

	public Transform[] raceCostsSlots;

	private void Awake()
	{
		// The most recent Awake overwrites the static field, and the field is not cleared when
		// this object is destroyed.
		instance = this;
	}

	private void Start()
	{
		Refresh();
		TutorialManager.StepChangedEvent += Refresh;
	}

	public void Refresh()
	{
		// Each refresh first resets these hints to hidden, so the result does not depend on the
		// previous step. The customize, mechanic and upgrade hints are not changed here.
		goRace.SetActive(false);
		dealerGoBack.SetActive(false);
		dealerCarSwitch.SetActive(false);
		dealerColorSwitch.SetActive(false);
		dealerBuy.SetActive(false);
		raceCosts.SetActive(false);
		goMap.SetActive(false);
		getMoneyForUpgrades.SetActive(false);
		goUpgrades.SetActive(false);
		// When the upgrade tutorial is at Explained, only goUpgrades and mapBack are shown and the
		// main step is ignored. Otherwise both are hidden and the main step decides.
		bool flag = TutorialManager.Instance.UpgradeStep == UpgradeTutorialStep.Explained;
		goUpgrades.SetActive(flag);
		mapBack.SetActive(flag);
		if (flag)
		{
			return;
		}
		switch (TutorialManager.Instance.Step)
		{
		case TutorialStep.ZoneRace:
		case TutorialStep.ZoneRaceExplained:
		case TutorialStep.ZoneRaceStarted:
			dealerGoBack.SetActive(true);
			goMap.SetActive(true);
			goRace.SetActive(true);
			break;
		case TutorialStep.ZoneRaceWon:
		case TutorialStep.ZoneRaceLost:
		case TutorialStep.InfluenceRace:
		case TutorialStep.InfluenceRaceExplained:
		case TutorialStep.BossRace:
		case TutorialStep.BossRaceExplained:
		case TutorialStep.DailyRace:
		case TutorialStep.DailyRaceExplained:
			goMap.SetActive(true);
			goRace.SetActive(true);
			break;
		case TutorialStep.InfluenceRaceWon:
			goMap.SetActive(true);
			goRace.SetActive(true);
			break;
		case TutorialStep.VisitMechanic:
		case TutorialStep.VisitMechanicExplained:
			goMap.SetActive(true);
			break;
		// Steps in the inner list show no hints. Any other step value throws
		// ArgumentOutOfRangeException with the step's name, so each new TutorialStep needs a case
		// here.
		default:
			switch (TutorialManager.Instance.Step)
			{
			case TutorialStep.InitialOpponentRace:
			case TutorialStep.InitialOpponentRaceLost:
			case TutorialStep.BuyCar:
			case TutorialStep.BuyCarReceivedMoney:
			case TutorialStep.RankingRoom:
			case TutorialStep.ChooseName:
			case TutorialStep.Start:
			case TutorialStep.SoloRace:
			case TutorialStep.TutorialFinished:
			case TutorialStep.ZeroRacesAfterRanking:
			case TutorialStep.OneRaceAfterRanking:
			case TutorialStep.TwoRacesAfterRanking:
			case TutorialStep.BossRaceWon:
			case TutorialStep.BossRaceLost:
				break;
			default:
				throw new ArgumentOutOfRangeException(TutorialManager.Instance.Step.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// The loop leaves raceCosts at the last slot, in array order, that exists and is active in the
	/// hierarchy. If no slot qualifies, raceCosts keeps its current position.
	/// </summary>
	public void SetForRaceWillStart()
	{
		raceCosts.SetActive(true);
		Transform[] array = raceCostsSlots;
		foreach (Transform transform in array)
		{
			if (transform && transform.gameObject.activeInHierarchy)
			{
				raceCosts.transform.SetPositionXY(transform.position);
			}
		}
		goRace.SetActive(false);
	}

	private void OnDestroy()
	{
		// Unsubscribes so that the static event stops calling Refresh on this destroyed component.
		TutorialManager.StepChangedEvent -= Refresh;
	}
}
