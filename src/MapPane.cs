/*
 * Drives the race map screen. On first show it builds every MapTier from RaceManager's tier data,
 * then opens either the lowest tier with a pending introduction or the last viewed tier. Showing a
 * tier selects a race item on it, loads that race into raceInfoBar and points MapTierList at the
 * tier. Swipes come back through TierChanged and taps through PlayerSelectedRace, and a second tap
 * on the selected item starts the race in RaceAction. Tier numbers are 1-based, while
 * currentTierIndex, the tiers array and list elements are 0-based.
 */
using System;
using UnityEngine;

using MIVEFEN.Rater.Standard;
using MIVEFEN.Localization;

//This map pane is smart about showing modified races.
//It will only allow them to be shown if they are available

public class MapPane : Pane
{
	public RaceInfoBar raceInfoBar;

	/// <summary>
	/// Set only when an unlocked tier is shown, so while a locked tier is on screen it still holds
	/// the previously shown unlocked tier.
	/// </summary>
	private RaceTier currentTierData;
	/// <summary>
	/// 0-based position of the shown tier, the tier number minus one; it indexes tiers and is sent
	/// to the list.
	/// </summary>
	private int currentTierIndex;

	private Transform scroll;

	public MapTier[] tiers;
	public GameObject selectionObject;

	public ChosenRaceIndicator chosenRaceIndicator;

	public MapTierList list;
	public MapTierDisplay tierDisplay;

	public MapItem.Type initialChosenType = MapItem.Type.RaceZone;

	public RaceData currentChosenRace;

	private bool initialized = false;

	/// <summary>
	/// Static so they outlive the pane being hidden and shown again. RaceAction stores the type and
	/// ShowTier the tier, and TierChanged clears the type so a swiped-to tier picks its race by
	/// priority.
	/// </summary>
	private static MapItem.Type? lastChosenType;
	private static int? lastChosenTier;

	/// <summary>
	/// The highlighted item; comparing a tap against it is what turns a second tap into
	/// confirmation.
	/// </summary>
	private RaceMapItem lastSelectedRaceItem;

	/// <summary>
	/// 1-based tier whose introduction roll has not played yet, or null; SlowRollFinished clears
	/// it.
	/// </summary>
	private int? pendingDemoTier = null;

	protected override void WillShow()
	{
		base.WillShow();

		//if not initialized then setup
		if(!initialized)
		{
			// Must run before Setup, because Setup reaches tierDisplay.SetTier through ShowTier
			// and SetTier scales from the size captured in Init.
			tierDisplay.Init();
			Setup();

			initialized = true;
		}
		else
		{
			//if initialized and showing for second time then refresh
			Refresh();
			// Refresh runs first so item states are current before ShowTier selects a race on
			// them.
			ShowLastTier();
		}

		raceInfoBar.Refresh();

		// Jumps the scroll straight to the chosen tier instead of letting MapTierList ease toward
		// it.
		list.SnapToCurrentElement();
	}

	protected override void ShowFinished()
	{
		base.ShowFinished();

		// Only one prompt runs per show: the pending tier demo, else the low-fuel offer, else the
		// rating prompt.
		if(pendingDemoTier != null)
		{
			// Converts the 1-based pending tier to the 0-based element index SlowRoll expects.
			PlayNewTierDemo(pendingDemoTier.Value - 1);
		}
		else if((int) PlayerData.Fuel <= 4 && !GameSessionInfo.askedAboutLowFuel)
		{
			// Fuel is truncated to int, so 4.9 counts as 4; the flag is set before the popup so
			// the offer appears once per session.
			GameSessionInfo.askedAboutLowFuel = true;

			CharacterPopup popup = PopupManager.GetCleanCharPopup();
			popup.Init(null);
			popup.SetPic("agent");
			
			popup.SetLabel("popup_get_fuel");
			popup.SetBody("popup_watch_movie");
			popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"),
							new PopupButtonParams(PopupButton.Variant.Orange, WatchAdFromPopup, true, "popup_ok"));
		}
		else if(Rater.Instance.CanShow("show_apprater_1") && !PopupManager.HasActivePopups())
		{
			// Reached only when no popup is active, so the rating prompt does not stack on another
			// popup.
			Rater.Instance.Show("show_apprater_1");				
		}
	}

	public void Setup()
	{
		RaceTier[] tiersData = RaceManager.Instance.GetTierDatas();

		// tiers[i] is paired with tiersData[i], so the serialized tiers array needs at least as
		// many entries as RaceManager returns.
		for(int i = 0; i < tiersData.Length; i++)
 		{
 			 tiers[i].Init(this);
 			 tiers[i].CreateItems(tiersData[i]);
 		}

 		list.Init();
 		list.MoveToEnd();

 		// A pending demo overrides the remembered tier: that tier is shown now, and ShowFinished
 		// later plays its roll-in.
 		pendingDemoTier = RaceManager.Instance.GetLowestPendingDemoTier();

 		if(pendingDemoTier != null)
 		{
            ShowTier(pendingDemoTier.Value - 1);
 		}
 		else
 		{
 			ShowLastTier();
 		}
	}

	public void ShowLastTier()
	{
		// During the tutorial, with nothing remembered yet, tier 1 is stored in the static field;
		// otherwise the player's current car tier is the default.
		if(!TutorialManager.Instance.IsDone() && lastChosenTier == null) lastChosenTier = 1; //for tutorial
		ShowTier(lastChosenTier == null ? CarManager.Instance.CurrentPlayerCarTier : lastChosenTier.Value);
	}

	public void TierChanged(int tier)
	{
		lastChosenType = null;
		ShowTier(tier);
	}

	public void ShowTier(int tier)
	{	
		// Stored even for locked tiers, so the pane reopens on a locked tier if that was the last
		// one viewed.
		lastChosenTier = tier;
 		raceInfoBar.currentTier = tier;

 		currentTierIndex = tier - 1;

 		// Tiers above UnlockedTier only get a locked bar with their boss picture, which
 		// GetBossGroup looks up by 0-based index; no race is selected and currentTierData keeps
 		// its old value.
 		if(tier <= RaceManager.Instance.UnlockedTier)
 		{
 			currentTierData = RaceManager.Instance.GetTierData(tier);
 			if(lastChosenType != null) SelectLastRace(currentTierData);
 			else SelectFirstRace(currentTierData);

 			raceInfoBar.SetForUnlocked();
 		}
 		else
 		{
 			raceInfoBar.SetForLocked(tier, RaceManager.Instance.GetBossGroup(tier-1).MainBossMapPicId);
 		}

 		tierDisplay.SetTier(tier);
 		// Keeps MapTierList in step when the change came from code rather than a swipe, and
 		// re-enables the list after a SlowRoll.
 		list.ForceCurrentElementIndex(currentTierIndex);
	}

	public void ForceSelect(MapItem.Type mapItemType)
	{
		// GetRaceItem returns null for a type this tier never created, and SelectRace needs an
		// item.
		SelectRace(tiers[currentTierIndex].GetRaceItem(mapItemType));
	}

	public void SelectLastRace(RaceTier raceTier)
	{
		// Reselects the remembered type only if it can still be raced here; for example, a boss
		// group whose CanRace now returns false falls through to SelectFirstRace. Daily is judged
		// by DailyManager, not by the tier's group.
		switch(lastChosenType.Value)
		{
			case MapItem.Type.RaceInfluence:
				if(raceTier.influenceRaceGroup != null && raceTier.influenceRaceGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceBoss:
				if(raceTier.bossRaceGroup != null && raceTier.bossRaceGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceZone:
				if(raceTier.zoneRaceGroup != null && raceTier.zoneRaceGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceModified:
				if(raceTier.modifiedGroup != null && raceTier.modifiedGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceDaily:
				if(DailyManager.Instance.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceLimited:
				if(raceTier.limitedRaceGroup != null && raceTier.limitedRaceGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			case MapItem.Type.RaceMaster:
				if(raceTier.masterRaceGroup != null && raceTier.masterRaceGroup.CanRace()) SelectRace(tiers[currentTierIndex].GetRaceItem(lastChosenType.Value));
				else SelectFirstRace(raceTier);
				break;

			default:
				SelectFirstRace(raceTier);
				break;
		}
	}

	public void SelectFirstRace(RaceTier raceTier)
	{
		// Priority is master (only once UnlockedTier exceeds 5, the same rule MapTier uses to show
		// it), then boss, influence, daily, modified and limited (each of these last two also
		// gated globally). Zone is the fallback whatever its state: with boss and influence not
		// raceable, daily cooling down and modified and limited locked, zone is chosen.
		if(raceTier.masterRaceGroup != null && raceTier.masterRaceGroup.CanRace() && RaceManager.Instance.UnlockedTier > 5) 
		{
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceMaster));
		}
		else if(raceTier.bossRaceGroup != null && raceTier.bossRaceGroup.CanRace()) 
		{	
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceBoss));
		}
		else if(raceTier.influenceRaceGroup != null && raceTier.influenceRaceGroup.CanRace())
		{
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceInfluence));
		}
		else if(DailyManager.Instance.CanRace())
		{
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceDaily));
		}
		else if(raceTier.modifiedGroup != null && raceTier.modifiedGroup.CanRace() && RaceManager.Instance.IsModifiedUnlocked())
		{
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceModified));
		}
		else if(raceTier.limitedRaceGroup != null && raceTier.limitedRaceGroup.CanRace() && RaceManager.Instance.IsLimitedUnlocked())
		{
			SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceLimited));
		}
		else 
		{
			 SelectRace(tiers[currentTierIndex].GetRaceItem(MapItem.Type.RaceZone));
		}
	}

	public void PlayerSelectedRace(RaceMapItem raceItem)
	{
		//racing daily takes you out of map, choosing it in second time opens daily without race	
		if(lastSelectedRaceItem == raceItem)
		{
			// Equality with the previous selection is what makes this a confirmation; every type
			// except daily starts through RaceAction.
			if(raceItem.type == MapItem.Type.RaceDaily) MenuControl.instance.ShowPane(PaneType.Daily);
			else RaceAction();
		}
		else
		{
			SelectRace(raceItem);
		}
	}

	public void SelectRace(RaceMapItem raceItem)
	{
		// Unity's implicit bool check also treats a destroyed item as absent; only a different
		// previous item loses its animation.
		if(lastSelectedRaceItem && lastSelectedRaceItem != raceItem) lastSelectedRaceItem.ToggleAnim(false);
		
		raceItem.ToggleAnim(true);
		chosenRaceIndicator.SetItem(raceItem.transform);
		
		// A selected item is always made visible, even one MapTier hid because its group is
		// locked.
		if(!raceItem.IsActive()) raceItem.SetActive(true);

		// Reads groups from currentTierData, so the item must belong to the tier ShowTier last
		// loaded.
		LoadRaceInfo(raceItem.type);

		lastSelectedRaceItem = raceItem;
	}

	private void LoadRaceInfo(MapItem.Type raceType)
	{
		// Each case pushes the group into raceInfoBar and copies the group's current race into
		// currentChosenRace, which RaceAction later sends to the race. A type with no case leaves
		// the previous race in place.
		switch(raceType)
		{
			case MapItem.Type.RaceInfluence:
				raceInfoBar.LoadRace<InfluenceRaceData>(currentTierData.influenceRaceGroup);
				currentChosenRace = currentTierData.influenceRaceGroup.GetCurrentRace();
				break;

			case MapItem.Type.RaceBoss:
				raceInfoBar.LoadRace<BossRaceData>(currentTierData.bossRaceGroup);
				currentChosenRace = currentTierData.bossRaceGroup.GetCurrentRace();
				break;

			case MapItem.Type.RaceZone:
				raceInfoBar.LoadRace<ZoneRaceData>(currentTierData.zoneRaceGroup);
				currentChosenRace = currentTierData.zoneRaceGroup.GetCurrentRace();
				break;

			case MapItem.Type.RaceModified:
				raceInfoBar.LoadRace<ModifiedRaceData>(currentTierData.modifiedGroup);
				currentChosenRace = currentTierData.modifiedGroup.GetCurrentRace();
				break;

			case MapItem.Type.RaceDaily:
				raceInfoBar.LoadRace<DailyRaceData>(currentTierData.dailyRaceGroup);
				currentChosenRace = currentTierData.dailyRaceGroup.GetCurrentRace();
				break;	

			case MapItem.Type.RaceLimited:
				raceInfoBar.LoadRace<LimitedRaceData>(currentTierData.limitedRaceGroup);
				currentChosenRace = currentTierData.limitedRaceGroup.GetCurrentRace();
				break;

			case MapItem.Type.RaceMaster:
				raceInfoBar.LoadRace<MasterRaceData>(currentTierData.masterRaceGroup);
				currentChosenRace = currentTierData.masterRaceGroup.GetCurrentRace();
				break;

		}
	}

	public void ZoneRankChosen(ZoneRaceData.Rank rank)
	{
		ZoneRaceGroup zoneRG = currentTierData.zoneRaceGroup;
		// Setting the rank changes which race the zone group reports as current, so the chosen
		// race is read again before the bar refreshes.
		zoneRG.SetRank(rank);
		
		currentChosenRace = zoneRG.GetCurrentRace();
		raceInfoBar.Refresh();		
	}

	//unity GUI, economy or items change refresh 
	public override void Refresh()
	{
		// Refreshes every tier, not only the visible one, so neighbouring tiers are current when
		// swiped to.
		base.Refresh();
		raceInfoBar.Refresh();

		foreach(MapTier tier in tiers)
		{
			tier.Refresh();
		}
		
		SetupDailyRefresh();

	}

	private void SetupDailyRefresh()
	{
		// While the daily cooldown runs, Refresh is handed to Reinvoke with the remaining seconds
		// so the map is evaluated again when it ends; with no cooldown, the pending Refresh is
		// cancelled.
		int cooldownSeconds = DailyManager.Instance.CooldownSeconds;

		if(cooldownSeconds > 0)
		{
			this.Reinvoke(Refresh, cooldownSeconds);
		}
		else
		{
			this.CancelInvoke(Refresh);
		}
	}

	public void PlayNewTierDemo(int tier)
	{
		// Input stays suppressed for the whole roll; SlowRollFinished, called when the tween
		// completes, restores it.
		MenuControl.InputSuppressed = true;
		list.SlowRoll(tier, 5f);
	}

	public void SlowRollFinished()
	{
		MenuControl.InputSuppressed = false;
		// currentTierIndex was already updated through the list's TierChanged call, so this marks
		// the rolled-to tier, converted back to 1-based.
		RaceManager.Instance.ShownDemoForTier(currentTierIndex + 1);

		pendingDemoTier = null;

		CharacterPopup popup = PopupManager.GetCleanCharPopup();
		popup.Init(InformAboutNewModes);
		popup.SetPic(RaceManager.Instance.GetBossGroup(currentTierIndex).MainBossMapPicId);

		popup.SetLabel("popup_boss_hello_label");
		// Key built from the 1-based tier; for example, index 2 gives tier3_boss_hello.
		popup.SetBody("tier" + (currentTierIndex+1) + "_boss_hello");
		popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, InformAboutNewModes, true, "popup_ok"));
	}

	private void InformAboutNewModes()
	{
		// Tier 2 announces limited races and tier 3 modified races; other tiers show nothing more.
		switch(currentTierIndex + 1)
		{
			case 2:
				CharacterPopup popup2 = PopupManager.GetCleanCharPopup();
				popup2.Init(null);
				popup2.SetPic("agent");
				
				popup2.SetLabel("popup_boss_hello_label");
				popup2.SetBody("popup_unlocked_limited");
				popup2.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, null, true, "popup_ok"));

				break;

			case 3:
				CharacterPopup popup3 = PopupManager.GetCleanCharPopup();
				popup3.Init(null);
				popup3.SetPic("agent");
				
				popup3.SetLabel("popup_boss_hello_label");
				popup3.SetBody("popup_unlocked_modified");
				popup3.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, null, true, "popup_ok"));

				break;
		}
	}

	//ADS
	private void WatchAdFromPopup()
	{
		if (!Connectivity.IsInternetConnected())
		{
			PopupManager.CreateNoNetPopup(null);
		}
	}

	//CODE - GLUE
	public void RaceAction()
	{	
		// Daily never starts a race from the map; it opens the daily pane instead.
		if(lastSelectedRaceItem.type == MapItem.Type.RaceDaily)
		{
			MenuControl.instance.ShowPane(PaneType.Daily);
		}
		else
		{
			// Remembered before leaving so the same race type is preselected when the pane shows
			// again.
			lastChosenType = lastSelectedRaceItem.type;
			// Multiplayer is tried first; the single-player race starts only when multiplayer is
			// unavailable or GoRaceMultiplayer returns false.
			if(MultiplayerController.CanUseMultiplayer() && MultiplayerController.GoRaceMultiplayer(currentChosenRace)) return;

			MenuControl.instance.GoRace(currentChosenRace);
		}
	}

	private void PlayerAuthenticated()
	{
		Refresh();
	}
}
