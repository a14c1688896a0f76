/*
 * Supplies menu sprites, prefabs and currency colours from one lazily spawned component plus
 * Resources lookups. Static getters build a Resources path from an id, and through GetSprite fall
 * back to errorSprite when nothing loads. Instance getters index arrays assigned in the inspector
 * or pick a serialized field by enum value. Reading Instance spawns the component through Create
 * when none exists, so static methods that touch errorSprite may spawn it. Currency text tags map
 * a currency and a variant number to a short bracketed tag string.
 */
using System;
using UnityEngine;

public class MenuSprites : MonoBehaviour
{
	public enum CurrencySpriteType
	{
		CashColor = 0,
		PremiumColor = 1,
		VersusColor = 2
	}

	/// <summary>
	/// Pairs a bracketed text tag with a currency and a variant number; GetCurrencyTextTag searches
	/// these pairs.
	/// </summary>
	private struct CurrencyTextTag
	{
		public CurrencyType currency;

		public int variant;

		public string name;

		public CurrencyTextTag(string name, CurrencyType currency, int variant)
		{
			this.name = name;
			this.currency = currency;
			this.variant = variant;
		}
	}

	private const string PrefabPath = "MenuSprites";

	private static MenuSprites instance;

	public Sprite cashIcon;

	public Sprite premiumCurrencyIcon;

	public Sprite errorSprite;

	public Sprite arrowUp;

	public Sprite arrowDown;

	public Sprite[] upgradeIcons;

	public Sprite distanceQuarter;

	public Sprite distanceHalf;

	public Sprite[] difficultySprites;

	public Sprite[] currencySprites;

	public Sprite checkSprite;

	public Sprite crossSprite;

	public Sprite iconUnlock;

	public Sprite[] tierLoaderBackgrounds;

	public Sprite[] tierIcons;

	public Sprite[] dailyCharacters;

	public Sprite policeBadge;

	[SerializeField]
	private Color currencyCashColor;

	[SerializeField]
	private Color currencyPremiumColor;

	[SerializeField]
	private Color currencyVersusColor;

	[SerializeField]
	private GameObject currencyBigCashPrefab;

	[SerializeField]
	private GameObject currencyBigPremiumPrefab;

	[SerializeField]
	private GameObject currencyBigVersusPrefab;

	/// <summary>
	/// Variants 0, 1 and 2 each have one tag per currency; for example Premium with variant 1 gives
	/// "[gowh]". If a currency and variant pair were listed twice, the first entry would win.
	/// </summary>
	private CurrencyTextTag[] currencyTextTags = new CurrencyTextTag[9]
	{
		new CurrencyTextTag("[vers]", CurrencyType.Versus, 0),
		new CurrencyTextTag("[gold]", CurrencyType.Premium, 0),
		new CurrencyTextTag("[cash]", CurrencyType.Cash, 0),
		new CurrencyTextTag("[vswh]", CurrencyType.Versus, 1),
		new CurrencyTextTag("[gowh]", CurrencyType.Premium, 1),
		new CurrencyTextTag("[cawh]", CurrencyType.Cash, 1),
		new CurrencyTextTag("[vsbl]", CurrencyType.Versus, 2),
		new CurrencyTextTag("[gobl]", CurrencyType.Premium, 2),
		new CurrencyTextTag("[cabl]", CurrencyType.Cash, 2)
	};

	/// <summary>
	/// After CleanUp, or after Unity destroys the object, the field compares equal to null and the
	/// next read spawns a new component.
	/// </summary>
	public static MenuSprites Instance
	{
		get
		{
			if (instance == null)
			{
				Create();
			}
			return instance;
		}
	}

	/// <summary>
	/// If an instance exists, Create destroys it first, so the static field only ever holds the
	/// latest spawn.
	/// </summary>
	public static void Create()
	{
		if (instance != null)
		{
			CleanUp();
		}
		instance = CreationHelper.SpawnLocal<MenuSprites>("MenuSprites", PersistentAnchor.Get(), default(Vector3));
	}

	/// <summary>
	/// A path with no sprite returns errorSprite rather than null. Reading Instance here can spawn
	/// the component.
	/// </summary>
	public static Sprite GetSprite(string path)
	{
		Sprite sprite = Resources.Load<Sprite>(path);
		if (sprite == null)
		{
			sprite = Instance.errorSprite;
		}
		return sprite;
	}

	/// <summary>
	/// Unlike GetSprite, this returns null when nothing is found at the path.
	/// </summary>
	public static GameObject GetGameObject(string path)
	{
		GameObject gameObject = Resources.Load<GameObject>(path);
		return gameObject;
	}

	/// <summary>
	/// For example, tierNum 3 loads "Sprites/Tiers/tier_3".
	/// </summary>
	public static Sprite GetTierSprite(int tierNum)
	{
		string path = "Sprites/Tiers/tier_" + tierNum;
		return GetSprite(path);
	}

	public static Sprite GetTierSprite(string id)
	{
		string path = "Sprites/Tiers/tier_" + id;
		return GetSprite(path);
	}

	/// <summary>
	/// tierNum is 1-based, so tier 1 reads tierIcons[0]; 0 or a value above the array length throws
	/// IndexOutOfRangeException.
	/// </summary>
	public Sprite GetTierIcon(int tierNum)
	{
		return tierIcons[tierNum - 1];
	}

	/// <summary>
	/// Relies on upgradeIcons being ordered by the numeric values of UpgradeType.
	/// </summary>
	public Sprite GetUpgradeIcon(UpgradeType upgradeType)
	{
		return upgradeIcons[(int)upgradeType];
	}

	public static Sprite GetManufacturerSprite(string id)
	{
		return GetSprite("Sprites/Manufacturers/" + id);
	}

	/// <summary>
	/// Intake maps to the "exhaust_" prefix. A value outside the switch leaves the prefix empty, so
	/// the path ends in the bare stage number. Turbo at stage 2 loads "Sprites/Upgrades/turbo_2".
	/// </summary>
	public static Sprite GetUpgradeSprite(UpgradeType upgrade, int stage)
	{
		string text = string.Empty;
		switch (upgrade)
		{
		case UpgradeType.Engine:
			text = "engine_";
			break;
		case UpgradeType.Turbo:
			text = "turbo_";
			break;
		case UpgradeType.Intake:
			text = "exhaust_";
			break;
		case UpgradeType.Nitro:
			text = "nitro_";
			break;
		case UpgradeType.Body:
			text = "body_";
			break;
		case UpgradeType.Tires:
			text = "tires_";
			break;
		case UpgradeType.Gearbox:
			text = "gearbox_";
			break;
		}
		text += stage;
		return GetSprite("Sprites/Upgrades/" + text);
	}

	/// <summary>
	/// Uses the same prefixes as GetUpgradeSprite but loads from the Prefabs subfolder, and returns
	/// null when nothing is found.
	/// </summary>
	public static GameObject GetUpgradeGameObject(UpgradeType upgrade, int stage)
	{
		string text = string.Empty;
		switch (upgrade)
		{
		case UpgradeType.Engine:
			text = "engine_";
			break;
		case UpgradeType.Turbo:
			text = "turbo_";
			break;
		case UpgradeType.Intake:
			text = "exhaust_";
			break;
		case UpgradeType.Nitro:
			text = "nitro_";
			break;
		case UpgradeType.Body:
			text = "body_";
			break;
		case UpgradeType.Tires:
			text = "tires_";
			break;
		case UpgradeType.Gearbox:
			text = "gearbox_";
			break;
		}
		text += stage;
		GameObject gameObject = Resources.Load<GameObject>("Sprites/Upgrades/Prefabs/" + text);
		if (gameObject)
		{
			// Sets the loaded object's name to the prefix plus the stage, for example "engine_1".
			gameObject.name = text;
		}
		return gameObject;
	}

	/// <summary>
	/// A null or empty name gives errorSprite, but a name missing from the sheet gives null. The
	/// whole sheet is loaded on every call and matched by exact sprite name.
	/// </summary>
	public static Sprite GetDecalIcon(string iconName)
	{
		if (string.IsNullOrEmpty(iconName))
		{
			return Instance.errorSprite;
		}
		Sprite[] array = Resources.LoadAll<Sprite>("Sprites/spritesheet_decals_icons");
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].name == iconName)
			{
				return array[i];
			}
		}
		return null;
	}

	public Sprite GetDistanceSprite(RaceDistance distance)
	{
		// Any distance other than Quarter gets distanceHalf.
		if (distance == RaceDistance.Quarter)
		{
			return distanceQuarter;
		}
		return distanceHalf;
	}

	/// <summary>
	/// Unlisted difficulties fall back to the Easy sprite; the array needs at least four entries.
	/// </summary>
	public Sprite GetDifficultySprite(RaceDifficulty difficulty)
	{
		switch (difficulty)
		{
		case RaceDifficulty.Easy:
			return difficultySprites[0];
		case RaceDifficulty.Challenging:
			return difficultySprites[1];
		case RaceDifficulty.Difficult:
			return difficultySprites[2];
		case RaceDifficulty.Impossible:
			return difficultySprites[3];
		default:
			return difficultySprites[0];
		}
	}

	/// <summary>
	/// currencySprites is ordered cash, premium, versus. The CurrencySpriteType overload uses the
	/// same indices, and other values throw.
	/// </summary>
	public Sprite GetCurrencySprite(CurrencyType type)
	{
		switch (type)
		{
		case CurrencyType.Cash:
			return currencySprites[0];
		case CurrencyType.Premium:
			return currencySprites[1];
		case CurrencyType.Versus:
			return currencySprites[2];
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public Sprite GetCurrencySprite(CurrencySpriteType type)
	{
		switch (type)
		{
		case CurrencySpriteType.CashColor:
			return currencySprites[0];
		case CurrencySpriteType.PremiumColor:
			return currencySprites[1];
		case CurrencySpriteType.VersusColor:
			return currencySprites[2];
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// An unlisted currency gets red instead of throwing.
	/// </summary>
	public Color GetCurrencyColor(CurrencyType type)
	{
		switch (type)
		{
		case CurrencyType.Cash:
			return currencyCashColor;
		case CurrencyType.Premium:
			return currencyPremiumColor;
		case CurrencyType.Versus:
			return currencyVersusColor;
		default:
			return Color.red;
		}
	}

	/// <summary>
	/// Returns null for an unlisted currency.
	/// </summary>
	public GameObject GetBigCurrencyPrefab(CurrencyType currencyType)
	{
		switch (currencyType)
		{
		case CurrencyType.Cash:
			return currencyBigCashPrefab;
		case CurrencyType.Premium:
			return currencyBigPremiumPrefab;
		case CurrencyType.Versus:
			return currencyBigVersusPrefab;
		default:
			return null;
		}
	}

	/// <summary>
	/// Ids that contain "boss" or "rivalrace" use the "_big" image and all others "_small";
	/// "boss_1" loads "Sprites/Map/boss_1_big". A null or empty id returns null without falling
	/// back to errorSprite.
	/// </summary>
	public Sprite GetMapSprite(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		if (id.Contains("boss") || id.Contains("rivalrace"))
		{
			return GetSprite("Sprites/Map/" + id + "_big");
		}
		return GetSprite("Sprites/Map/" + id + "_small");
	}

	/// <summary>
	/// Uses the same big or small choice as GetMapSprite, but id must not be null, because Contains
	/// is called on it directly.
	/// </summary>
	public GameObject GetMapGameObject(string id)
	{
		GameObject gameObject;
		string text;
		if (id.Contains("boss") || id.Contains("rivalrace"))
		{
			text = id + "_big";
			gameObject = Resources.Load<GameObject>("Sprites/Map/Prefabs/" + text);
		}
		else
		{
			text = id + "_small";
			gameObject = Resources.Load<GameObject>("Sprites/Map/Prefabs/" + text);
		}
		if (gameObject)
		{
			gameObject.name = text;
		}
		return gameObject;
	}

	public static Sprite GetBigCharacterSprite(string id)
	{
		if (!string.IsNullOrEmpty(id))
		{
			return GetSprite("Sprites/Map/" + id + "_big");
		}
		return Instance.errorSprite;
	}

	public static GameObject GetBigCharacterGameObject(string id)
	{
		if (!string.IsNullOrEmpty(id))
		{
			return GetGameObject("Sprites/Map/Prefabs/" + id + "_big");
		}
		return null;
	}

	/// <summary>
	/// Takes the first sprite whose name starts with id, so the match is by prefix. No match gives
	/// errorSprite.
	/// </summary>
	public static Sprite GetCharacterNameSprite(string id)
	{
		if (!string.IsNullOrEmpty(id))
		{
			Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/spritesheet_name_boss");
			Sprite sprite = Array.Find(sprites, (Sprite s) => s.name.StartsWith(id));
			if (!sprite)
			{
				sprite = Instance.errorSprite;
			}
			return sprite;
		}
		return Instance.errorSprite;
	}

	/// <summary>
	/// Replaces every "cash" in the id with "silver", so "cash_pack" loads
	/// "Sprites/Shop/silver_pack". A null id throws.
	/// </summary>
	public static Sprite GetIAPSprite(string id)
	{
		string id2 = id.Replace("cash", "silver");
		return GetSprite("Sprites/Shop/" + id2);
	}

	public static GameObject GetIAPGameObject(string id)
	{
		string id2 = id.Replace("cash", "silver");
		return GetGameObject("Sprites/Shop/Prefabs/" + id2);
	}

	/// <summary>
	/// tier is 1-based. Values above the array length return errorSprite, but 0 or less throws
	/// IndexOutOfRangeException.
	/// </summary>
	public Sprite GetTierLoaderSprite(int tier)
	{
		if (tier > tierLoaderBackgrounds.Length)
		{
			return errorSprite;
		}
		return tierLoaderBackgrounds[tier - 1];
	}

	/// <summary>
	/// Returns the tag that matches both currency and variant, for example Versus with variant 2
	/// gives "[vsbl]". A search result of -1 means no tag matched, and the method then returns an
	/// empty string.
	/// </summary>
	public string GetCurrencyTextTag(CurrencyType currency, int variant = 0)
	{
		int num = currencyTextTags.FindIndex((CurrencyTextTag t) => t.currency == currency && t.variant == variant);
		if (num == -1)
		{
			return string.Empty;
		}
		return currencyTextTags[num].name;
	}

	/// <summary>
	/// Does nothing when no instance exists. Destroy takes effect later in the frame, but the field
	/// is cleared at once, so a following Instance read spawns a fresh component.
	/// </summary>
	public static void CleanUp()
	{
		if (instance != null)
		{
			UnityEngine.Object.Destroy(instance.gameObject);
			instance = null;
		}
	}

	private static string GetTag()
	{
		return "[MenuSprites] ";
	}
}
