/*
 * Holds one tier's map items. CreateItems spawns an item for every race group the tier data has,
 * plus mechanic and versus items, and files each under its type in a dictionary, one item per
 * type. Refresh works out from RaceManager, DailyManager and VersusManager state which items are
 * visible, clickable or grayed, and MapPane reaches items through GetRaceItem. Taps come back
 * through ItemPressed, which hands race items to the MapPane given in Init and handles mechanic
 * and versus itself. Init must therefore precede any press.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using MIVEFEN;

using MIVEFEN.Localization;

//Container for map tier 
public class MapTier : MonoBehaviour
{
	//CONSTS
	private const string MechanicPrefabPath = "Prefabs/MapItems/MechanicItem";
	private const string VersusPrefabPath = "Prefabs/MapItems/VersusMapItem";

	private MapPane control;
	public Transform itemsAnchor;
	private RaceTier tierData;

	/// <summary>
	/// Dictionary.Add throws ArgumentException for a second item of the same type, so a tier holds
	/// at most one of each.
	/// </summary>
	private Dictionary<MapItem.Type, MapItem> items = new Dictionary<MapItem.Type, MapItem>();

	public void Init(MapPane control)
	{
		this.control = control;
	}

	public void CreateItems(RaceTier tierData)
	{
		// Kept for Refresh and ItemPressed, which read the tier number and groups from it.
		this.tierData = tierData;

		if(tierData.bossRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceBoss, tierData.bossRaceGroup);
		}

		if(tierData.zoneRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceZone, tierData.zoneRaceGroup);
		}

		if(tierData.influenceRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceInfluence, tierData.influenceRaceGroup);
		}

		if(tierData.dailyRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceDaily, tierData.dailyRaceGroup);
		}

		if(tierData.modifiedGroup != null)
		{	
			CreateRaceItem(MapItem.Type.RaceModified, tierData.modifiedGroup);        
		}

		if(tierData.limitedRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceLimited, tierData.limitedRaceGroup);
		}

		if(tierData.masterRaceGroup != null)
		{
			CreateRaceItem(MapItem.Type.RaceMaster, tierData.masterRaceGroup);
		}

		CreateMechanic(tierData.mechanicPosition, tierData.mechanicUnlocked, tierData.mechanicScale);
		// Versus is always spawned; Refresh decides from VersusManager whether it shows.
		CreateVersus(tierData.versusPosition, true, tierData.versusScale);

		// Runs here so new items start with their current locked, grayed and visible state.
		Refresh();
	}

	private void CreateRaceItem<T>(MapItem.Type type, RaceGroup<T> raceGroup) where T : RaceData, new()
	{		
		// Influence, zone, modified, limited and master items are scaled by mapScale and marked
		// with SetMultiplayer. Daily items are only scaled, and boss items get neither. Items
		// whose group is not unlocked start hidden.
		switch(type)
		{
			case MapItem.Type.RaceInfluence:

				RankingRaceMapItem rankingItem = RankingRaceMapItem.Create();
				AddItem(rankingItem);

				rankingItem.Setup(raceGroup);
				rankingItem.transform.localScale = new Vector3(raceGroup.mapScale, raceGroup.mapScale, raceGroup.mapScale);

				rankingItem.SetMultiplayer();

				if(!raceGroup.isUnlocked) rankingItem.SetActive(false);

				break;

			case MapItem.Type.RaceBoss:
				
				BossRaceMapItem bossItem = BossRaceMapItem.Create();
				AddItem(bossItem);
				
				bossItem.Setup(raceGroup);
			
				if(!raceGroup.isUnlocked) bossItem.SetActive(false);

				break;

			case MapItem.Type.RaceZone:
				
				StreetRaceMapItem zoneItem = StreetRaceMapItem.Create();
				AddItem(zoneItem);

				zoneItem.Setup(raceGroup);
				zoneItem.transform.localScale = new Vector3(raceGroup.mapScale, raceGroup.mapScale, raceGroup.mapScale);

				zoneItem.SetMultiplayer();

				if(!raceGroup.isUnlocked) zoneItem.SetActive(false);

				break;

			case MapItem.Type.RaceModified:
			case MapItem.Type.RaceDaily:
			case MapItem.Type.RaceLimited:
			case MapItem.Type.RaceMaster:
				
				RaceMapItem raceItem = RaceMapItem.Create(type);
				AddItem(raceItem);

				raceItem.Setup(raceGroup);
				raceItem.transform.localScale = new Vector3(raceGroup.mapScale, raceGroup.mapScale, raceGroup.mapScale);
				
				if(type == MapItem.Type.RaceLimited || type == MapItem.Type.RaceModified || type == MapItem.Type.RaceMaster)
				{
					raceItem.SetMultiplayer();				
				}

				if(!raceGroup.isUnlocked)
				{
					raceItem.SetActive(false);
				}

				break;
		}
	}

	private void AddItem(MapItem item)
	{
		// Setting Transform.parent keeps the world position, so callers set localPosition and
		// localScale afterwards to place the item relative to itemsAnchor.
		item.transform.parent = itemsAnchor;
		item.SetControl(this);
		items.Add(item.type, item);
		// Each item gets the MapTierList found among this tier's parents; GetComponentInParent
		// gives null if there is none.
		item.SetRoller(GetComponentInParent<MapTierList>());
	}

	public RaceMapItem GetRaceItem(MapItem.Type type)
	{
		// Returns null both for a type never created and, through the as cast, for a non-race item
		// such as the mechanic.
		if (!items.ContainsKey(type)) return null;
		return items[type] as RaceMapItem;
	}

	public MapItem GetItem(MapItem.Type type)
	{
		// Unlike GetRaceItem, the indexer throws KeyNotFoundException for a missing type.
		return items[type];
	}

	private void CreateMechanic(Vector2 position, bool unlocked, float scale)
	{
		MapItem mechanicMapItem = CreationHelper.Spawn<MapItem>(MechanicPrefabPath);
		AddItem(mechanicMapItem);

		mechanicMapItem.transform.localPosition = new Vector3(position.x, position.y, 0);
		mechanicMapItem.transform.localScale = new Vector3(scale, scale, scale);

		if(!unlocked) mechanicMapItem.SetActive(false);
	}

	private void CreateVersus(Vector2 position, bool unlocked, float scale)
	{
		MapItem versusMapItem = CreationHelper.Spawn<MapItem>(VersusPrefabPath);
		
		versusMapItem.nameDisplay.Refresh("versus_mode");

		AddItem(versusMapItem);
	
		versusMapItem.transform.localPosition = new Vector3(position.x, position.y, 0);
		versusMapItem.transform.localScale = new Vector3(scale, scale, scale);
	}

	public void SetLocked(bool locked)
	{
		// A locked tier hides its whole item anchor rather than each item.
		itemsAnchor.gameObject.SetActive(!locked);
	}

	public void ItemPressed(MapItem item)
	{
		switch(item.type)
		{
			case MapItem.Type.RaceInfluence:
			case MapItem.Type.RaceBoss:
			case MapItem.Type.RaceZone:
			case MapItem.Type.RaceModified:
			case MapItem.Type.RaceDaily:
			case MapItem.Type.RaceLimited:
			case MapItem.Type.RaceMaster:
				control.PlayerSelectedRace(item as RaceMapItem);
				break;
		    case MapItem.Type.Mechanic:
		    	MenuControl.instance.ShowMechanic(MechanicPane.Mode.Race);
		    	break;
		    case MapItem.Type.Versus:  
		    	// A versus item that is visible but locked for this tier stays clickable, so
		    	// pressing it explains the requirement.
		    	if(MonoSingleton<VersusManager>.Instance.IsModeUnlocked(tierData.Tier))  
		    	{
		    		MenuControl.instance.ShowVersus(tierData.Tier);
		    	}
		    	else
		    	{
		    		ShowRequiredBossPopup();
		    	}
		    	break;
		}
	}

	public void Refresh()
	{			
		// Tiers numbered above UnlockedTier are locked; with UnlockedTier 3, tier 4 hides all its
		// items.
		bool lockTier = tierData.Tier > RaceManager.Instance.UnlockedTier;
		SetLocked(lockTier);
		
		//daily
		RaceMapItem dailyItem = GetRaceItem(MapItem.Type.RaceDaily);
		if(dailyItem)
		{
			dailyItem.SetClickable(true);
			// Daily stays clickable during its cooldown and is only grayed; tapping it still leads
			// MapPane to the daily pane.
			dailyItem.SetGrayedOut(!DailyManager.Instance.CanRace());
		}

		//modified
		bool debug = RaceManager.Instance.debugUnlockRaces;

		// && binds tighter than ||, so the debug flag alone unlocks modified; otherwise modified
		// must be unlocked globally and this tier's boss completed.
		bool modUnlocked =  debug || RaceManager.Instance.IsModifiedUnlocked() && tierData.bossRaceGroup != null && tierData.bossRaceGroup.IsCompleted();
		RaceMapItem modifiedItem = GetRaceItem(MapItem.Type.RaceModified);
		if(modifiedItem) modifiedItem.SetActive(modUnlocked);

		if(modUnlocked && modifiedItem)
		{
			// Only evaluated when visible, since modifiedGroup is read here.
			modifiedItem.SetClickable(tierData.modifiedGroup.CanRace());
		}

		//limited
		bool limUnlocked = debug ||  RaceManager.Instance.IsLimitedUnlocked();
		RaceMapItem limitedItem = GetRaceItem(MapItem.Type.RaceLimited);
		if(limitedItem) limitedItem.SetActive(limUnlocked);

		//zones
		RaceMapItem zoneItem = GetRaceItem(MapItem.Type.RaceZone);
		if(zoneItem) zoneItem.Refresh();

		//master
		bool masterUnlocked = RaceManager.Instance.UnlockedTier > 5;
		// Same UnlockedTier above 5 rule as MapPane.SelectFirstRace, which prefers master in that
		// case.
		RaceMapItem masterItem = GetRaceItem(MapItem.Type.RaceMaster);
		if(masterItem) masterItem.SetActive(masterUnlocked);

		if(masterUnlocked)
		{
			//master race takes the place of the boss race
			RaceMapItem bossItem = GetRaceItem(MapItem.Type.RaceBoss);
			if(bossItem) bossItem.SetActive(false);
		}

		//versus
		bool versusModeUnlockable = MonoSingleton<VersusManager>.Instance.modeEnabled;
		MapItem versusItem = items[MapItem.Type.Versus];
		
		// modeEnabled decides visibility for every tier; the per-tier unlock only grays the item
		// and keeps it clickable for ItemPressed.
		if(versusModeUnlockable)
		{
			bool versusUnlocked = MonoSingleton<VersusManager>.Instance.IsModeUnlocked(tierData.Tier);
			versusItem.SetGrayedOut(!versusUnlocked);
			versusItem.SetClickable(true);
			versusItem.SetActive(true);
		}
		else
		{
			versusItem.SetActive(false);
		}
	}

	private void ConnectionState(string state)
	{
		RefreshMultiplayerStatus();
	}

	/// <summary>
	/// Needs all five race items; GetRaceItem returns null for a missing one, and calling
	/// SetMultiplayer on it throws NullReferenceException.
	/// </summary>
	public void RefreshMultiplayerStatus()
	{
		RaceMapItem item = GetRaceItem(MapItem.Type.RaceInfluence);
		item.SetMultiplayer();

		item = GetRaceItem(MapItem.Type.RaceZone);
		item.SetMultiplayer();

		item = GetRaceItem(MapItem.Type.RaceLimited);
		item.SetMultiplayer();

		item = GetRaceItem(MapItem.Type.RaceModified);
		item.SetMultiplayer();

		item = GetRaceItem(MapItem.Type.RaceMaster);
		item.SetMultiplayer();
	}

	private void ShowRequiredBossPopup()
	{
		// The boss that gates versus on this tier; its picIdOverride supplies both the portrait
		// and the name sprite.
		BossRaceData requiredData = MonoSingleton<VersusManager>.Instance.GetRequiredBossRace(tierData.Tier);
      
        BossRequirementPopup bossReqPopup = CreationHelper.Spawn<BossRequirementPopup>("Prefabs/Popups/BossReqPopup", 
                                           PopupManager.popupPosition);

        PopupManager.PushPopup(bossReqPopup);

        bossReqPopup.Init(null);
        bossReqPopup.HideLabel();
        bossReqPopup.SetBody("to_unlock_this_mode_vs");
        bossReqPopup.SetPic(requiredData.picIdOverride);

       
        bossReqPopup.SetBossNamePic(MenuSprites.GetCharacterNameSprite(requiredData.picIdOverride));
        
        bossReqPopup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
	}
}
