/*
 * Keeps per-tier daily cash-car promotions, a ranked list of premium-only special promotion cars,
 * a pending boss-car tier, a free-fuel flag and starter-pack offer state, all written as one
 * dictionary string under the "Promos" key. Instance creates the singleton lazily: it spawns the
 * component, seeds one history list per tier 1 to 5, loads saved state and subscribes to store
 * purchases. Each normal pick is appended to its tier's history, so the last entry is that tier's
 * current offer. Load picks again when the saved start day has ended. Starter packs move between a
 * current offer, a queued new offer and a prompt counter, driven by tier completion, the first
 * boss race and purchases, and most of these changes call Save at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PromotionManager : MonoBehaviour
{
	private const int SaveVersion = 1;

	private const string PrefsKey = "Promos";

	private const string DatePrefsKey = "PromosDate";

	private const string SpecialPrefsKey = "PromosSpecial";

	private const string UpgradePrefsKey = "PromosUpg";

	private const string BossPrefsKey = "PBC";

	private const string FreeFuelPrefsKey = "FFU";

	private const string StarterPackPrefsKey = "PromosSP";

	private const char SaveSeparator1 = '.';

	private const char SaveSeparator2 = ';';

	private const char SaveSeperator3 = '|';

	public List<string> debugPreview = new List<string>();

	private static PromotionManager instance;

	private List<string> specialPromotions = new List<string>();

	public int winsAtLastSpecialPromotion;

	private DateTime normalPromotionStartDate;

	/// <summary>
	/// Keys 1 to 5 are seeded in Init before anything reads them. Each list is the tier's pick
	/// history since its last reset, and its last entry is the tier's current promotion.
	/// </summary>
	private Dictionary<int, List<string>> usedNormalPromotions = new Dictionary<int, List<string>>();

	/// <summary>
	/// Set by MarkTierFinished and cleared by MarkBossCarShown. Null is saved as an empty string
	/// and stays null on load.
	/// </summary>
	private int? pendingBossCarTier = null;

	public string currentStarterPackId = null;

	/// <summary>
	/// A replacement starter pack waiting to be shown while currentStarterPackId still holds the
	/// old one. MarkNewStarterPackShown moves it into the current slot.
	/// </summary>
	public string newStarterPackId = null;

	/// <summary>
	/// A value of -1 means no prompt is pending. MarkStarterPackPending sets it to a screen count,
	/// and DecrementStarterPackCounter counts down but never goes below 0. RefreshPack acts only
	/// while the value is -1.
	/// </summary>
	public int starterPackPromptCounter = -1;

	public DateTime currentStarterPackEnd;

	private bool firstBossRaced = false;

	public bool packWasRefreshed = false;

	public static PromotionManager Instance
	{
		get
		{
			// Uses Unity's object truth test, so a destroyed component is also replaced by a new
			// one.
			if (!instance)
			{
				Create();
			}
			return instance;
		}
	}

	public bool IsViewingSpecialPromo { get; set; }

	/// <summary>
	/// Seconds from now until midnight after the start date. For example, a start at 10:00 checked
	/// at 23:00 the same day gives 3600. The value turns negative once the next day begins.
	/// </summary>
	private int SecondsUntilDayEnd
	{
		get
		{
			return (int)(normalPromotionStartDate.Date.AddDays(1.0) - DateTime.Now).TotalSeconds;
		}
	}

	public bool NotifiedAboutNormalPromotions { get; set; }

	public bool FreeFuelRefillUsed { get; private set; }

	/// <summary>
	/// The getter turns the stored end time back into a duration. The setter turns a duration into
	/// an end time counted from now, so setting 0 makes the pack end immediately.
	/// </summary>
	public int SecondsUntilCurrentPackEnd
	{
		get
		{
			return (int)(currentStarterPackEnd - DateTime.Now).TotalSeconds;
		}
		set
		{
			currentStarterPackEnd = DateTime.Now.AddSeconds(value);
		}
	}

	public static void Create()
	{
		instance = CreationHelper.SpawnScriptInstance<PromotionManager>(PersistentAnchor.Get());
		// Init must run right after spawning because it fills the tier dictionary that Load
		// indexes.
		instance.Init();
	}

	private void Init()
	{
		for (int i = 1; i <= 5; i++)
		{
			usedNormalPromotions.Add(i, new List<string>());
		}
		Load();
		// Subscribes after loading, so every store purchase can replace the active starter pack
		// through RefreshPack.
		StoreManager.ItemPurchasedEvent += SomePurchaseCompleted;
	}

	private void ChooseNormalPromotions()
	{
		// The start date is reset to now, so SecondsUntilDayEnd counts toward the coming midnight.
		normalPromotionStartDate = DateTime.Now;
		for (int i = 1; i <= 5; i++)
		{
			ChooseNormalPromotions(i);
		}
		DebugRefresh();
		Save();
	}

	private void ChooseNormalPromotions(int tier)
	{
		List<CarData> carsForTier = new List<CarData>(CarManager.Instance.GetCars((CarData car) => car.tier == tier && car.price.HasCashPrice()));
		if (carsForTier.Count == 0)
		{
			// With no cash-priced cars in the tier, the history is emptied, so GetNormalPromoCar
			// returns null for it.
			usedNormalPromotions[tier].Clear();
		}
		else
		{
			List<string> list = carsForTier.GetFilteredList((CarData car) =>  car.id );
			List<string> source = new List<string>(list);
			List<string> usedCars = usedNormalPromotions[tier];
			// Removing earlier picks makes a tier cycle through all its cars before any repeats.
			// For example, with cars A, B and C where A and B were used, only C remains. When
			// every car has been used, the full list is restored and the history cleared, so the
			// next pick may be any car again.
			foreach (string id in usedCars)
			{
				list.Remove(id);
			}
			if (list.Count == 0)
			{
				list = source;
				usedNormalPromotions[tier].Clear();
			}
			string result = list[UnityEngine.Random.Range(0, list.Count)];
			usedNormalPromotions[tier].Add(result);
		}
	}

	/// <summary>
	/// Starts one tier above the unlocked tier, capped at 5, and walks down, skipping the player's
	/// own tier. For example, with unlocked tier 2 it checks tier 3, then skips 2, then tries 1. It
	/// returns null when no other tier has a pick.
	/// </summary>
	public string GetBestNormalPromoCar()
	{
		int playerTier = RaceManager.Instance.UnlockedTier;
		string bestPromoId = null;
		bool foundBest = false;
		int tierToLookAt = Mathf.Min(playerTier + 1, 5);
		for (int i = tierToLookAt; i >= 1 && !foundBest; i--)
		{
			bestPromoId = GetNormalPromoCar(i);
			if (!string.IsNullOrEmpty(bestPromoId) && playerTier != i)
			{
				foundBest = true;
			}
		}
		if (foundBest)
		{
			return bestPromoId;
		}
		return null;
	}

	public string GetNormalPromoCar(int tier)
	{
		List<string> usedCars = usedNormalPromotions[tier];
		if (usedCars.Count > 0)
		{
			return usedCars[usedCars.Count - 1];
		}
		return null;
	}

	/// <summary>
	/// A larger gap between the player's tier and the car's tier gives a larger discount. For
	/// example, player tier 4 and car tier 2 give a gap of 2, so 0.33. A negative gap or a gap over
	/// 4 falls to 0.15, and a player tier above 5 always gets 0.75.
	/// </summary>
	public float GetNormalPromoDiscount(int carTier, int playerTier)
	{
		if (playerTier > 5)
		{
			return 0.75f;
		}
		switch (playerTier - carTier)
		{
		case 0:
			return 0.15f;
		case 1:
			return 0.25f;
		case 2:
			return 0.33f;
		case 3:
			return 0.5f;
		case 4:
			return 0.75f;
		default:
			return 0.15f;
		}
	}

	/// <summary>
	/// Buying a tier's current normal promotion draws a new pick for that tier. Buying the current
	/// special car pays the cash bonus only while IsViewingSpecialPromo is set, and any other
	/// listed special car is removed without a bonus.
	/// </summary>
	public void CarBought(CarData car)
	{
		if (GetNormalPromoCar(car.tier) == car.id)
		{
			ChooseNormalPromotions(car.tier);
			DebugRefresh();
		}
		if (GetCurrentSpecialPromoCar() == car.id)
		{
			if (IsViewingSpecialPromo)
			{
				PlayerData.AddCurrency(CurrencyType.Cash, GetCurrentSpecialPromoBonus());
			}
			RemoveSpecialPromotionCar(car.id);
		}
		else if (specialPromotions.Contains(car.id))
		{
			RemoveSpecialPromotionCar(car.id);
		}
		DebugRefresh();
	}

	/// <summary>
	/// Only the currently offered special car is dropped; other listed cars stay.
	/// </summary>
	public void SpecialCarIgnored(CarData car)
	{
		if (GetCurrentSpecialPromoCar() == car.id)
		{
			RemoveSpecialPromotionCar(car.id);
		}
	}

	public bool HasAnySpecialPromotion()
	{
		return GetCurrentSpecialPromoCar() != null;
	}

	/// <summary>
	/// Candidates are cars priced only in premium currency that cost more than the player's premium
	/// balance.
	/// </summary>
	private void ChooseSpecialPromotions()
	{
		// Shuffled before the sort, so cars of one tier come in a random order.
		List<CarData> list = new List<CarData>(CarManager.Instance.GetCars((CarData car) => car.price.HasOnlyCurrency(CurrencyType.Premium) && car.price.PremiumCurrency > PlayerData.PremiumCurrency).OrderBy((CarData car) => UnityEngine.Random.value));
		list.Sort((CarData c1, CarData c2) =>
		{
			return CompareCarsForSpecialPromos(c1, c2, RaceManager.Instance.ClampedUnlockedTier);
		});
		specialPromotions = list.GetFilteredList((CarData car) =>  car.id );
		Save();
	}

	public void ShownPromoCar()
	{
		winsAtLastSpecialPromotion = GameSessionInfo.winCount;
		IsViewingSpecialPromo = true;
	}

	/// <summary>
	/// At unlocked tier 5 the first list entry is returned. Otherwise it returns the first car
	/// whose tier is at or above the unlocked tier, or null if none is. With the sort order from
	/// CompareCarsForSpecialPromos, higher-tier cars come before cars of the player's own tier.
	/// </summary>
	public string GetCurrentSpecialPromoCar()
	{
		int unlockedTier = RaceManager.Instance.ClampedUnlockedTier;
		if (specialPromotions.Count <= 0)
		{
			return null;
		}
		if (unlockedTier == 5)
		{
			return specialPromotions[0];
		}
		return specialPromotions.Find((string cid) => CarManager.Instance.GetCar(cid).tier >= unlockedTier);
	}

	public float GetCurrentSpecialPromoDiscount()
	{
		return 0.25f;
	}

	/// <summary>
	/// The cash bonus is chosen by clamped unlocked tier; any value outside 1 to 5 takes the
	/// default branch.
	/// </summary>
	public int GetCurrentSpecialPromoBonus()
	{
		switch (RaceManager.Instance.ClampedUnlockedTier)
		{
		case 1:
			return 37500;
		case 2:
			return 75000;
		case 3:
			return 150000;
		case 4:
			return 225000;
		case 5:
			return 450000;
		default:
			return 1000000;
		}
	}

	public void RefreshSpecialPromotions()
	{
		ChooseSpecialPromotions();
	}

	/// <summary>
	/// When the last car is removed, the list is rebuilt from the current car data, which saves on
	/// its own, and then Save runs again.
	/// </summary>
	public void RemoveSpecialPromotionCar(string id)
	{
		specialPromotions.Remove(id);
		if (specialPromotions.Count == 0)
		{
			RefreshSpecialPromotions();
		}
		Save();
	}

	/// <summary>
	/// Needs at least 7 wins since ShownPromoCar recorded the win count, so a count of 10 makes the
	/// player eligible at 17. The device must also be connected, and a current special car must
	/// exist.
	/// </summary>
	public bool IsEligibleForSpecialPromo()
	{
		return GameSessionInfo.winCount >= winsAtLastSpecialPromotion + 7 && Device.IsConnected() && HasAnySpecialPromotion();
	}

	private void DebugRefresh()
	{
		debugPreview = new List<string>
		{
			GetNormalPromoCar(1),
			GetNormalPromoCar(2),
			GetNormalPromoCar(3),
			GetNormalPromoCar(4),
			GetNormalPromoCar(5)
		};
	}

	/// <summary>
	/// Cars of the same tier compare equal. Otherwise a car at maxPlayerTier sorts after every
	/// other tier, and the remaining tiers sort ascending. For example, with maxPlayerTier 3, tiers
	/// 1 to 5 sort as 1, 2, 4, 5, 3. A null car compares equal to anything.
	/// </summary>
	public static int CompareCarsForSpecialPromos(CarData x, CarData y, int maxPlayerTier)
	{
		if (x == null || y == null)
		{
			return 0;
		}
		int num = x.tier.CompareTo(y.tier);
		if (num == 0)
		{
			return 0;
		}
		if (x.tier.CompareTo(maxPlayerTier) == 0)
		{
			return 1;
		}
		if (y.tier.CompareTo(maxPlayerTier) == 0)
		{
			return -1;
		}
		return num;
	}

	public void MarkTierFinished(int tier)
	{
		if (GameData.instance.shopData.GetBossCar(tier) != null)
		{
			// Stored as one below the finished tier, so finishing tier 3 records 2.
			pendingBossCarTier = tier - 1;
		}
		if (HasStarterPackActive())
		{
			// Replaces an active pack immediately with a fresh timer. This must come before
			// MarkStarterPackPending, because GetNewStarterPack resets the counter to -1, which
			// would otherwise overwrite the new count.
			GetNewStarterPack(true, true);
		}
		MarkStarterPackPending();
		RefreshSpecialPromotions();
		Save();
	}

	public void MarkBossCarShown()
	{
		pendingBossCarTier = null;
		Save();
	}

	public int? PendingBossCarTier
	{
		get
		{
			return pendingBossCarTier;
		}
	}

	public void MarkFreeFuelUsed()
	{
		FreeFuelRefillUsed = true;
		Save();
	}

	/// <summary>
	/// Both event arguments are ignored; any purchase only triggers a pack refresh.
	/// </summary>
	private void SomePurchaseCompleted(string id, int arg)
	{
		RefreshPack();
	}

	/// <summary>
	/// The flag makes this take effect once: the first boss race starts a starter-pack prompt and
	/// persists the flag.
	/// </summary>
	public void FirstBossRaced()
	{
		if (!firstBossRaced)
		{
			MarkStarterPackPending();
			firstBossRaced = true;
			Save();
		}
	}

	public void DecrementStarterPackCounter()
	{
		if (starterPackPromptCounter > 0)
		{
			starterPackPromptCounter--;
			Save();
		}
	}

	/// <summary>
	/// Does not save by itself; MarkTierFinished and FirstBossRaced call Save after using it.
	/// </summary>
	public void MarkStarterPackPending(int screenCount = 2)
	{
		starterPackPromptCounter = screenCount;
	}

	public void ResetStarterPackCounter()
	{
		starterPackPromptCounter = -1;
		Save();
	}

	public void MarkStarterPackStarted(string id, int secondsToGo)
	{
		currentStarterPackId = id;
		SecondsUntilCurrentPackEnd = secondsToGo;
		Save();
	}

	public bool HasStarterPackActive()
	{
		return !string.IsNullOrEmpty(currentStarterPackId);
	}

	public bool HasNewStarterPackPending()
	{
		return !string.IsNullOrEmpty(newStarterPackId);
	}

	public void MarkRefreshedPackShown()
	{
		packWasRefreshed = true;
	}

	public void RefreshPack()
	{
		if (HasStarterPackActive() && starterPackPromptCounter == -1)
		{
			GetNewStarterPack();
		}
	}

	/// <summary>
	/// With no valid pack, it falls back to one of two fixed packs chosen by the unlimited-fuel
	/// flag; otherwise it takes the first valid pack. If no pack is current, or bypassNew is set,
	/// the result starts at once with its own duration. Otherwise a different result is queued as
	/// newStarterPackId, and refreshTime restarts the current timer with the result's duration. A
	/// result equal to the current pack changes nothing beyond the counter reset.
	/// </summary>
	public void GetNewStarterPack(bool refreshTime = false, bool bypassNew = false)
	{
		ShopData shopData = GameData.instance.shopData;
		List<StarterPackData> validStarterPacks = GetValidStarterPacks(shopData.starterPacks);
		// Clears any pending prompt, setting the counter to -1 and saving, before choosing.
		ResetStarterPackCounter();
		StarterPackData result;
		if (validStarterPacks.Count == 0)
		{
			if (!PlayerData.UnlimitedFuel)
			{
				result = Array.Find(shopData.starterPacks, (StarterPackData sp) =>  sp.id == "starterpack_39" );
			}
			else
			{
				result = Array.Find(shopData.starterPacks, (StarterPackData sp) =>  sp.id == "starterpack_40" );
			}
		}
		else if (validStarterPacks.Count > 1)
		{
			result = validStarterPacks[0];
		}
		else
		{
			result = validStarterPacks[0];
		}
		if (string.IsNullOrEmpty(currentStarterPackId) || bypassNew)
		{
			MarkStarterPackStarted(result.id, result.time);
			newStarterPackId = null;
			Save();
		}
		else if (currentStarterPackId != result.id)
		{
			if (refreshTime)
			{
				SecondsUntilCurrentPackEnd = result.time;
			}
			newStarterPackId = result.id;
			Save();
		}
	}

	public void MarkNewStarterPackShown()
	{
		currentStarterPackId = newStarterPackId;
		newStarterPackId = null;
		Save();
	}

	public void ClearStarterPack()
	{
		currentStarterPackId = null;
		newStarterPackId = null;
		SecondsUntilCurrentPackEnd = 0;
		Save();
	}

	/// <summary>
	/// A pack passes when four checks hold: tier, amount spent, car ownership and unlimited fuel.
	/// With needsCashSpent, total purchases must reach the threshold; without it they must stay
	/// below it. The pack's needsCarFromCurrentTier must match whether the player owns any car of
	/// the pack's tier, and when a car is required, the pack's own car must not be owned yet.
	/// </summary>
	private List<StarterPackData> GetValidStarterPacks(StarterPackData[] allStarterPacks)
	{
		List<StarterPackData> list = new List<StarterPackData>();
		CarManager instance = CarManager.Instance;
		bool[] array = new bool[5]
		{
			instance.IsCarOwned("71"),
			instance.IsCarOwned("72"),
			instance.IsCarOwned("73"),
			instance.IsCarOwned("74"),
			instance.IsCarOwned("75")
		};
		int clampedUnlockedTier = RaceManager.Instance.ClampedUnlockedTier;
		foreach (StarterPackData starterPackData in allStarterPacks)
		{
			bool flag = starterPackData.tier == clampedUnlockedTier;
			bool flag2;
			if (starterPackData.needsCashSpent)
			{
				flag2 = StoreManager.totalPurchasedCost >= starterPackData.needsCashSpentMoreThanAmount;
			}
			else
			{
				flag2 = StoreManager.totalPurchasedCost < starterPackData.needsCashSpentMoreThanAmount;
			}
			bool flag3 = starterPackData.needsCarFromCurrentTier == (CarManager.Instance.GetPlayerCarCountForTier(starterPackData.tier) > 0);
			if (flag3 && starterPackData.needsCarFromCurrentTier)
			{
				flag3 = !CarManager.Instance.IsCarOwned(starterPackData.carId);
			}
			bool flag4 = starterPackData.playerHasEndlessEnergy == PlayerData.UnlimitedFuel;
			// The tier check also passes for a pack at or above the unlocked tier when the
			// ownership check holds and the ownership array flag at the pack's tier minus one is
			// set.
			if (flag3 && starterPackData.tier >= clampedUnlockedTier && array[starterPackData.tier - 1])
			{
				flag = true;
			}
			if (flag && flag2 && flag3 && flag4)
			{
				list.Add(starterPackData);
			}
		}
		return list;
	}

	/// <summary>
	/// Applies the same tier, spend, ownership and fuel checks as GetValidStarterPacks, but without
	/// the tier override.
	/// </summary>
	private bool BestPackPredicate(StarterPackData pack)
	{
		bool flag = pack.tier == RaceManager.Instance.ClampedUnlockedTier;
		bool flag2;
		if (pack.needsCashSpent)
		{
			flag2 = StoreManager.totalPurchasedCost >= pack.needsCashSpentMoreThanAmount;
		}
		else
		{
			flag2 = StoreManager.totalPurchasedCost < pack.needsCashSpentMoreThanAmount;
		}
		bool flag3 = pack.needsCarFromCurrentTier == (CarManager.Instance.GetPlayerCarCountForTier(pack.tier) > 0);
		if (flag3 && pack.needsCarFromCurrentTier)
		{
			flag3 = !CarManager.Instance.IsCarOwned(pack.carId);
		}
		bool flag4 = pack.playerHasEndlessEnergy == PlayerData.UnlimitedFuel;
		return flag && flag2 && flag3 && flag4;
	}

	/// <summary>
	/// Ids within a tier are joined by '.', and tiers are separated by ';' in dictionary
	/// enumeration order. For example, A and B in tier 1 and C in tier 3 give A.B;;C;;, which keeps
	/// the five fields that Load indexes.
	/// </summary>
	private string GetMainSaveString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<int, List<string>> usedNormalPromotion in usedNormalPromotions)
		{
			if (usedNormalPromotion.Value.Count > 0)
			{
				foreach (string item in usedNormalPromotion.Value)
				{
					stringBuilder.Append(item).Append('.');
				}
				stringBuilder.RemoveLast();
			}
			stringBuilder.Append(';');
		}
		stringBuilder.RemoveLast();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes "0" once the day has ended, so the next Load picks new promotions instead of
	/// restoring stale ones.
	/// </summary>
	private string GetDateSaveString()
	{
		if (SecondsUntilDayEnd > 0)
		{
			return normalPromotionStartDate.Ticks.ToString();
		}
		return "0";
	}

	private string GetSpecialSaveString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string specialPromotion in specialPromotions)
		{
			stringBuilder.Append(specialPromotion).Append('.');
		}
		stringBuilder.RemoveLast();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Five '.'-separated fields: counter, current id, new id, end ticks (or 0 when no pack is
	/// active) and the boss-raced bit. A null id is written as empty and comes back as an empty
	/// string, which HasStarterPackActive treats like null.
	/// </summary>
	private string GetStarterPackSaveString()
	{
		return starterPackPromptCounter + "." + currentStarterPackId + "." + newStarterPackId + "." + ((!string.IsNullOrEmpty(currentStarterPackId)) ? currentStarterPackEnd.Ticks.ToString() : "0") + "." + firstBossRaced.ToBitString();
	}

	public void Save()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>
		{
			{
				"version",
				1.ToString()
			},
			{
				"main",
				GetMainSaveString()
			},
			{
				"date",
				GetDateSaveString()
			},
			{
				"special",
				GetSpecialSaveString()
			},
			{
				"boss",
				(!PendingBossCarTier.HasValue) ? string.Empty : pendingBossCarTier.ToString()
			},
			{
				"freefuel",
				FreeFuelRefillUsed.ToBitString()
			},
			{
				"starterpacks",
				GetStarterPackSaveString()
			}
		};
		// Written under the same key that Load reads; the version entry is always 1.
		SaveManager.Instance.SetString("Promos", dictionary.DictionaryToString());
	}

	public void Load()
	{
		Load(SaveManager.Instance.GetString("Promos").ParseStringToDictionary());
	}

	/// <summary>
	/// An empty save triggers a fresh pick of both normal and special promotions. In the main
	/// field, index i holds tier i+1, and an empty field keeps that tier's seeded empty list.
	/// </summary>
	public void Load(Dictionary<string, string> save)
	{
		if (save.Count != 0)
		{
			string text = (!save.ContainsKey("main")) ? string.Empty : save["main"];
			string[] array = text.Split(';');
			for (int i = 0; i < 5; i++)
			{
				if (!string.IsNullOrEmpty(array[i]))
				{
					List<string> value = new List<string>(array[i].Split(SaveSeparator1));
					usedNormalPromotions[i + 1] = value;
				}
			}
			// A missing date, "0", or a saved day that has already ended leads to new normal
			// picks, which also save.
			text = ((!save.ContainsKey("date")) ? string.Empty : save["date"]);
			if (!string.IsNullOrEmpty(text))
			{
				if (text == "0")
				{
					ChooseNormalPromotions();
				}
				else
				{
					normalPromotionStartDate = new DateTime(long.Parse(text));
					if (SecondsUntilDayEnd < 0)
					{
						ChooseNormalPromotions();
					}
				}
			}
			else
			{
				ChooseNormalPromotions();
			}
			DebugRefresh();
			text = ((!save.ContainsKey("special")) ? string.Empty : save["special"]);
			if (!string.IsNullOrEmpty(text))
			{
				specialPromotions = new List<string>(text.Split(SaveSeparator1));
			}
			else
			{
				ChooseSpecialPromotions();
			}
			text = ((!save.ContainsKey("boss")) ? string.Empty : save["boss"]);
			if (!string.IsNullOrEmpty(text))
			{
				pendingBossCarTier = int.Parse(text);
			}
			text = ((!save.ContainsKey("starterpacks")) ? string.Empty : save["starterpacks"]);
			if (!string.IsNullOrEmpty(text))
			{
				string[] array2 = text.Split(SaveSeparator1);
				starterPackPromptCounter = int.Parse(array2[0]);
				currentStarterPackId = array2[1];
				newStarterPackId = array2[2];
				// A saved 0 restores the end time as now, so the pack reads as having no time
				// left.
				currentStarterPackEnd = ((!(array2[3] == "0")) ? new DateTime(long.Parse(array2[3])) : DateTime.Now);
				firstBossRaced = (array2[4] == "1");
			}
			FreeFuelRefillUsed = (save.ContainsKey("freefuel") && save["freefuel"] == "1");
		}
		else
		{
			ChooseNormalPromotions();
			ChooseSpecialPromotions();
		}
	}

	private void SetNotifications()
	{
		if (HasStarterPackActive())
		{
			StarterPackData starterPackData = Array.Find(GameData.instance.shopData.starterPacks, (StarterPackData sp) => sp.id == currentStarterPackId);
			if (starterPackData != null && SecondsUntilCurrentPackEnd - 3600 > 0)
			{
			}
		}
	}

	/// <summary>
	/// Runs only when the app is pausing and the pause event is not suppressed; quitting runs the
	/// same check.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!Global.PauseEventSuppressed())
		{
			if (pause)
			{
				SetNotifications();
			}
		}
	}

	private void OnApplicationQuit()
	{
		SetNotifications();
	}

	private static string GetTag()
	{
		return "[PromotionManager] ";
	}
}
