/*
 * Grants in-app purchase rewards and keeps a running total of money spent. AwardItem looks the id
 * up in GameData's shop data and hands it to one Award method per ShopItemType. Each of those
 * grants its goods to PlayerData and ProfileData. AwardItem then does the shared bookkeeping:
 * purchase count, analytics, spent total, ItemPurchasedEvent, the premium flag and a
 * DistributedPrefs save. The isBeingRestored flag, set by RestorePurchases, runs through all of
 * these and suppresses counting, the spent total, analytics and starter-pack currency. The spent
 * total is a static float stored as an invariant-culture string through SaveManager, and Init
 * loads it first.
 */
using System;
using Billing;
using UnityEngine;
using System.Globalization;
using UnityEngine.SceneManagement;

public class StoreManager : MonoSingleton<StoreManager>
{
    private const string TotalPurchasedPrefsKey = "iaptotal";
    /// <summary>
    /// Price that GetReferencePriceFor returns for an id with no IAPData entry.
    /// </summary>
    private static readonly decimal FallbackRefPrice = 3.5m;
    private const string RefCurrencyCode = "USD";
    private const string ExtraRefillId = "refill";

    /// <summary>
    /// ReinitIfFailed re-runs InitPurchases only while this is true.
    /// </summary>
    private bool failedInitialization = false;
    /// <summary>
    /// Gates PurchaseItem; InitPurchases sets it true again.
    /// </summary>
    private bool isReady = true;

    /// <summary>
    /// Raised by AwardItem with the purchased id and always 0 as the second argument, whatever the
    /// item type.
    /// </summary>
    public static event Action<string, int> ItemPurchasedEvent;

    /// <summary>
    /// Sum of the reference prices of items bought outside a restore, shared by all instances;
    /// AddPurchaseCost saves it after each change and Load reads it back.
    /// </summary>
    public static float totalPurchasedCost;
    /// <summary>
    /// While true, the award methods skip analytics, cost tracking and starter-pack currency.
    /// </summary>
    private bool isBeingRestored = false;
    private bool listeningToEvents = false;

    public static event Action Initd = () => { };

    /// <summary>
    /// The stored total is loaded before purchases are readied, so a later AddPurchaseCost adds to
    /// the saved value rather than to zero.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        SetParent(PersistentAnchor.Get());

        Load();
        RegisterEvents();

        InitPurchases();
    }

    protected override void OnDestroyInternal()
    {
        base.OnDestroyInternal();

        DeregisterEvents();
    }

    /// <summary>
    /// The listeningToEvents flag keeps repeated calls from registering twice; DeregisterEvents
    /// clears it on destroy.
    /// </summary>
    private void RegisterEvents()
    {
        if (!listeningToEvents)
        {
            listeningToEvents = true;
            AppStore.PurchaseSucceeded += PurchaseSucceeded;
            AppStore.PurchaseFailed += PurchaseFailed;
            AppStore.PurchasesRestored += PurchasesRestored;
        }
    }

    private void DeregisterEvents()
    {
        listeningToEvents = false;
        AppStore.PurchaseSucceeded -= PurchaseSucceeded;
        AppStore.PurchaseFailed -= PurchaseFailed;
        AppStore.PurchasesRestored -= PurchasesRestored;
    }

    private void PurchaseSucceeded(string id, string receipt)
    {
        AwardItem(id, receipt);
    }

    private void PurchaseFailed(string id, string reason)
    {
        Debug.Log(GetTag() + "Purchase of " + id + " failed: " + reason);
    }

    /// <summary>
    /// Past purchases are awarded in restore mode, which ends once they have all been granted.
    /// </summary>
    private void PurchasesRestored(string[] ids)
    {
        foreach (string id in ids)
        {
            AwardItem(id);
        }
        isBeingRestored = false;
    }

    /// <summary>
    /// Always returns true, so RestorePurchases never skips on this check.
    /// </summary>
    public bool IsInitialized()
    {
        return true;
    }

    public void InitPurchases()
    {
        IAPData[] iaps = GameData.instance.shopData.iaps;
        AppStore.Initialize(Array.ConvertAll(iaps, iap => iap.id), Array.ConvertAll(Array.FindAll(iaps, iap => iap.consumable), iap => iap.id));
        isReady = true;
    }

    public void ReinitIfFailed()
    {
        if (failedInitialization)
            InitPurchases();
    }

    /// <summary>
    /// Logs and, when isReady, reports the attempt to analytics and asks the app store; its answer
    /// reaches AwardItem through PurchaseSucceeded.
    /// </summary>
    public void PurchaseItem(string itemId)
    {
        Debug.Log("StoreManager");
        if (isReady)
        {
            Debug.Log("isReady");
            ReportIAPAttemptToAnalytics(itemId);
            AppStore.Purchase(itemId);
        }
    }

    private void AwardItem(string itemID)
    {
        AwardItem(itemID, null);
    }

    /// <summary>
    /// Unknown ids return before anything is granted or counted. For any known id, the bookkeeping
    /// below still runs when the type matches no case or the per-type lookup finds nothing. The
    /// receipt only reaches analytics.
    /// </summary>
    private void AwardItem(string id, string receipt)
    {
        ShopData shopData = GameData.instance.shopData;

        IAPData iap = shopData.GetIAPData(id);

        if (iap == null)
        {
            return;
        }

        switch (iap.type)
        {
            case ShopItemType.Currency:
                AwardNormalItem(iap, shopData);
                break;
            case ShopItemType.SpecialCurrency:
                AwardSpecialItem(iap, shopData);
                break;
            case ShopItemType.BossCar:
                AwardBossCar(iap, shopData);
                break;
            case ShopItemType.StarterPack:
                AwardStarterPack(iap, shopData);
                break;
            case ShopItemType.Fuel:
                AwardFuelItem(iap, shopData);
                break;
        }

        // Restored items are not counted, reported or added to the spent total.
        if (!isBeingRestored)
        {
            GameSessionInfo.iapsBought++;
            ReportIAPToAnalytics(id, iap.referencePrice, receipt);
            AddPurchaseCost(iap.referencePrice);
        }

        // The event, the premium flag and the prefs save also happen during a restore.
        if (ItemPurchasedEvent != null)
        {
            ItemPurchasedEvent(id, 0);
        }
        PlayerData.SetPremium();

        DistributedPrefs.Save();
    }

    private void AwardNormalItem(IAPData iap, ShopData shopData)
    {
        ShopData.Item item = shopData.GetNormalItem(iap.id);
        if (item == null)
        {
            return;
        }

        // The paid and free amounts are combined into one Reward, so a single grant and a single
        // popup cover both.
        Reward amount = item.amount + item.freeAmount;

        // Granted to both PlayerData and ProfileData, and also during a restore.
        PlayerData.AddReward(amount, true);
        ProfileData.AddReward(amount);

        // Popups only appear in the Menu scene; elsewhere the reward is granted silently.
        if (CanShowPopup())
        {
            PopupManager.CreateIAPSuccessPopup(amount);
        }

        // This is a substring match, so any extra text containing "refill" anywhere also refills
        // fuel.
        if (!string.IsNullOrEmpty(item.extra) && item.extra.Contains(ExtraRefillId))
        {
            PlayerData.RefillFuel();
        }

        if (!isBeingRestored)
        {
            ReportNormalPurchaseToAnalytics(item.id);
        }
    }

    private void AwardFuelItem(IAPData iap, ShopData shopData)
    {
        // Only these two ids count as fuel items; any other id returns before the analytics
        // report.
        switch (iap.id)
        {
            case "ext_fuel":
                PlayerData.SetTankExtended();
                if (CanShowPopup())
                {
                    PopupManager.CreateIAPTankSuccessPopup();
                }
                break;

            case "unlimited_fuel":
                PlayerData.SetUnlimitedFuel();
                break;

            default:
                return;
        }

        if (!isBeingRestored)
        {
            ReportNormalPurchaseToAnalytics(iap.id);
        }
    }

    private void AwardSpecialItem(IAPData iap, ShopData shopData)
    {
        ShopSpecialItemData.Variant item = shopData.GetSpecialItem(iap.id);

        if (item == null)
        {
            return;
        }

        // Special items grant their Reward as is, with no free bonus added.
        Reward amount = item.reward;

        PlayerData.AddReward(amount, true);
        ProfileData.AddReward(amount);
        if (CanShowPopup())
        {
            PopupManager.CreateIAPSuccessPopup(amount);
        }

        if (!string.IsNullOrEmpty(item.extra) && item.extra.Contains(ExtraRefillId))
        {
            PlayerData.RefillFuel();
        }

        if (!isBeingRestored)
        {
            ReportNormalPurchaseToAnalytics(iap.id);
        }
    }

    private void AwardBossCar(IAPData iap, ShopData shopData)
    {
        ShopData.BossCarShopItem carItem = shopData.GetBossCar(iap.id);

        if (carItem == null)
        {
            return;
        }

        // The car is bought by the carId of the boss-car entry, not by the IAP id.
        CarManager.Instance.BuyCar(carItem.carId, true, 0, true);

        if (!isBeingRestored)
        {
            ReportNormalPurchaseToAnalytics(carItem.id);
        }
    }

    private void AwardStarterPack(IAPData iap, ShopData shopData)
    {
        StarterPackData pack = shopData.GetStarterPack(iap.id);

        if (pack == null)
        {
            return;
        }

        // The car and unlimited fuel are granted even during a restore, while the currencies below
        // are not.
        if (pack.HasCar())
        {
            CarManager.Instance.BuyCar(pack.carId, true, 0, true);
        }

        if (pack.HasUnlimitedFuel())
        {
            PlayerData.SetUnlimitedFuel();
        }

        if (!isBeingRestored)
        {
            if (pack.HasCurrency1())
            {
                Reward reward1 = pack.currency1.GetReward();
                PlayerData.AddReward(reward1, true);
                ProfileData.AddReward(reward1);
            }

            if (pack.HasCurrency2())
            {
                Reward reward2 = pack.currency2.GetReward();
                PlayerData.AddReward(reward2, true);
                ProfileData.AddReward(reward2);
            }
        }

        // Counted in AdditionalAnalyticsData only for real purchases.
        if (!isBeingRestored)
        {
            AdditionalAnalyticsData.TotalStarterPacksPurchases++;
            ReportPackPurchaseToAnalytics(pack.id);
        }
    }

    public string GetPriceStringFor(string itemId)
    {
        // Gives the reference price followed by the fixed code. For example, an item priced 4.99
        // gives "4.99 USD" and an unknown id gives "3.5 USD". Decimal formatting follows the
        // current culture, so the separator may be a comma.
        return GetPriceFor(itemId) + " " + GetCurrencyCodeFor(itemId);
    }

    public decimal GetPriceFor(string itemId)
    {
        return GetReferencePriceFor(itemId);
    }

    public decimal GetReferencePriceFor(string itemId)
    {
        ShopData shopData = GameData.instance.shopData;
        IAPData iap = shopData.GetIAPData(itemId);

        if (iap == null)
        {
            return FallbackRefPrice;
        }

        // An explicit float-to-decimal conversion keeps at most seven significant digits.
        return (decimal)iap.referencePrice;
    }

    public string GetCurrencyCodeFor(string itemId)
    {
        // itemId is ignored; every price is quoted in RefCurrencyCode.
        return RefCurrencyCode;
    }

    private static void AddPurchaseCost(float cost)
    {
        // Saved on every change rather than at exit.
        totalPurchasedCost += cost;

        Save();
    }

    /// <summary>
    /// The store's past purchases are awarded in restore mode, which PurchasesRestored ends; on
    /// platforms other than iPhone and macOS the flag is also cleared within the same call.
    /// </summary>
    public void RestorePurchases()
    {
        if (IsInitialized())
        {
            isBeingRestored = true;
            AppStore.RestorePurchases();
            if (Application.platform != RuntimePlatform.IPhonePlayer &&
                    Application.platform != RuntimePlatform.OSXPlayer)
            {
                isBeingRestored = false;
            }
        }
    }

    private static void Save()
    {
        // The invariant culture keeps a stable decimal point, so Load parses the value back
        // whatever the device locale.
        SaveManager.Instance.SetString(TotalPurchasedPrefsKey, totalPurchasedCost.ToString(CultureInfo.InvariantCulture));
    }

    public static void Load()
    {
        try
        {
            // Any exception, such as a missing or malformed stored value, leaves the total at 0.
            totalPurchasedCost = float.Parse(SaveManager.Instance.GetString(TotalPurchasedPrefsKey), CultureInfo.InvariantCulture);
        }
        catch
        {
            totalPurchasedCost = 0;
        }
    }

    private void ReportIAPToAnalytics(string itemId, float decimalPrice, string receipt)
    {
    }

    private void ReportIAPAttemptToAnalytics(string itemId)
    {
    }

    private static void ReportNormalPurchaseToAnalytics(string itemId)
    {
    }

    private static void ReportPackPurchaseToAnalytics(string packId)
    {
    }

    private static bool CanShowPopup()
    {
        // Compares the active scene's exact, case-sensitive name.
        return SceneManager.GetActiveScene().name.Equals("Menu");
    }
}
