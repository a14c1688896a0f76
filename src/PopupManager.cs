/*
 * Builds the game's popups in code and queues them: one popup is shown at a time and the next one
 * appears when it closes. Callers get a clean popup and fill in its texts and buttons themselves;
 * the Create* helpers build the common confirmations and notices.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.Localization;
using UnityEngine;

/// <summary>
/// Popups are queued and shown one at a time. The helpers below build a clean popup, fill in its
/// texts and buttons, and leave it to the queue.
/// </summary>
public static class PopupManager
{
    /// <summary>
    /// Popups in the order they were queued. The first entry is the visible one, and later entries
    /// stay inactive until PopupClosed reaches them. Entries can turn into destroyed Unity objects,
    /// which HasActivePopups prunes.
    /// </summary>
    private static readonly List<Popup> queue = new List<Popup>();
    /// <summary>
    /// Guards Init so PopupClosed is subscribed to ClosedEvent at most once and runs once for each
    /// closed popup.
    /// </summary>
    private static bool initialized;
    private static Transform position;

    public static Transform popupPosition
    {
        get
        {
            // Unity's bool check is also false for a destroyed object, so a new anchor is created
            // whenever the old one has gone, not only on first use.
            if (!position)
            {
                position = new GameObject("PopupPosition").transform;
                position.parent = PersistentAnchor.Get();
            }
            return position;
        }
    }

    public static void Init()
    {
        if (!initialized)
        {
            initialized = true;
            // PopupClosed is subscribed only here. Without Init, closed popups stay in the queue
            // and the next queued popup is never activated.
            Popup.ClosedEvent += PopupClosed;
        }
    }

    public static bool HasActivePopups()
    {
        // A Popup destroyed without raising ClosedEvent compares as false. It is dropped here, so
        // it cannot hold the head of the queue and block every popup behind it.
        queue.RemoveAll(p => !p);
        return queue.Count > 0;
    }

    public static void ClearAll()
    {
        // Destroys every live entry, hidden waiting ones included, and then empties the queue.
        foreach (Popup popup in queue)
        {
            if (popup)
            {
                UnityEngine.Object.Destroy(popup.gameObject);
            }
        }
        queue.Clear();
    }

    public static void PushPopup(Popup popup)
    {
        // Computed before Add so the new popup does not count itself. For example, with queue [A],
        // pushing B gives waits true, so B is hidden until A closes and PopupClosed activates it.
        bool waits = HasActivePopups();
        queue.Add(popup);
        if (waits)
        {
            popup.gameObject.SetActive(false);
        }
    }

    private static void PopupClosed(Popup popup)
    {
        queue.Remove(popup);
        // Only the head of the queue is activated. If it is already active, nothing changes.
        if (HasActivePopups() && !queue[0].gameObject.activeSelf)
        {
            queue[0].gameObject.SetActive(true);
        }
    }

    public static Popup GetCleanPopup()
    {
        return Build<CustomPopup>("Popup");
    }

    public static CharacterPopup GetCleanCharPopup()
    {
        return Build<CharacterPopup>("CharacterPopup");
    }

    public static CharacterPopup GetCleanBigCharPopup()
    {
        return Build<CharacterPopup>("BigCharacterPopup");
    }

    /// <summary>
    /// Build queues the popup itself, so a popup from GetCleanPopup, GetCleanCharPopup or
    /// GetCleanBigCharPopup needs no PushPopup call. Pushing it as well would queue it twice.
    /// </summary>
    private static T Build<T>(string name) where T : Popup
    {
        GameObject go = new GameObject(name);
        go.transform.position = popupPosition.position;
        bool waits = HasActivePopups();
        // The active state is set before AddComponent. In Unity, a component added to an inactive
        // object does not get Awake until that object is activated.
        go.SetActive(!waits);
        T popup = go.AddComponent<T>();
        popup.labelDisplay = CreateLabel(go.transform, "Label");
        popup.bodyDisplay = CreateLabel(go.transform, "Body");
        popup.buttons = new List<PopupButton>();
        // Only CharacterPopup variants get a Pic child holding a SpriteRenderer.
        CharacterPopup charPopup = popup as CharacterPopup;
        if (charPopup != null)
        {
            GameObject pic = new GameObject("Pic");
            pic.transform.parent = go.transform;
            charPopup.pic = pic.AddComponent<SpriteRenderer>();
        }
        queue.Add(popup);
        return popup;
    }

    private static TMProLocalizedLabel CreateLabel(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<TMProLocalizedLabel>();
    }

    private static string CurrencyName(CurrencyType type)
    {
        // The key is built from the enum name in lower case. For example, CurrencyType.Premium
        // gives "currency_premium".
        return LocalizationManager.GetText("currency_" + type.ToString().ToLowerInvariant());
    }

    /// <summary>
    /// The grey "popup_no" button has no action and the orange button runs confirmAction. The
    /// parameters are passed to SetBody in the order given.
    /// </summary>
    private static void CreateConfirmPopup(string bodyId, Action confirmAction, string confirmLabelId, params string[] parameters)
    {
        Popup popup = GetCleanPopup();
        // Confirmations pass null to Init, whereas notice popups pass their close action.
        popup.Init(null);
        popup.SetLabel("popup_are_you_sure");
        popup.SetBody(bodyId, parameters);
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no"),
            new PopupButtonParams(PopupButton.Variant.Orange, confirmAction, true, confirmLabelId));
    }

    private static void CreateNoticePopup(string labelId, string bodyId, Action closeAction, params string[] parameters)
    {
        Popup popup = GetCleanPopup();
        popup.Init(closeAction);
        popup.SetLabel(labelId);
        popup.SetBody(bodyId, parameters);
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, closeAction, true, "popup_ok"));
    }

    public static void CreateBuyUpgradePopup(CurrencyType currency, int price, Action confirmAction)
    {
        // The body gets two parameters in this order: the price, then the localized currency name.
        CreateConfirmPopup("popup_buy_upgrade", confirmAction, "popup_buy", price.ToString(), CurrencyName(currency));
    }

    public static void CreateBuyDecalPopup(Price price, Action confirmAction)
    {
        // Picks the first currency present in the order cash, premium, versus. For example, Cash=0
        // and Premium=50 gives Premium with an amount of 50. An empty price falls through to
        // Versus with an amount of 0.
        CurrencyType currency = price.HasCashPrice() ? CurrencyType.Cash : price.HasPremiumPrice() ? CurrencyType.Premium : CurrencyType.Versus;
        int amount = currency == CurrencyType.Cash ? price.Cash : currency == CurrencyType.Premium ? price.PremiumCurrency : price.VersusCurrency;
        CreateConfirmPopup("popup_buy_decal", confirmAction, "popup_buy", amount.ToString(), CurrencyName(currency));
    }

    public static void CreateBuyMechanicPopup(int cost, int raceCount, Action confirmAction)
    {
        // The body gets three parameters: the cost, the premium currency name and the number of
        // races.
        CreateConfirmPopup("popup_buy_mechanic", confirmAction, "popup_buy", cost.ToString(), CurrencyName(CurrencyType.Premium), raceCount.ToString());
    }

    public static void CreateIAPSuccessPopup(Reward reward)
    {
        // Shows a single currency and amount, taken from the one the reward reports as distinct.
        CurrencyType currency = reward.GetDistinctCurrencyType();
        CreateIAPSuccessPopup(currency, reward.GetCurrency(currency));
    }

    public static void CreateIAPSuccessPopup(CurrencyType currency, int amount)
    {
        CreateNoticePopup("popup_iap_label", "popup_iap", null, amount.ToString(), CurrencyName(currency));
    }

    public static void CreateIAPTankSuccessPopup()
    {
        CreateNoticePopup("popup_iap_label", "popup_iap_tank", null);
    }

    public static void CreateNoNetPopup()
    {
        CreateNoNetPopup(null);
    }

    public static void CreateNoNetPopup(Action closeAction)
    {
        CreateNoticePopup("popup_no_net_label", "popup_no_net", closeAction);
    }

    public static void CreateInsufficientFundsPopup(CurrencyType currency)
    {
        // The key comes from the enum name. For example, CurrencyType.Cash gives
        // "popup_not_enough_cash".
        CreateShopOfferPopup("popup_not_enough_" + currency.ToString().ToLowerInvariant(), currency);
    }

    public static void CreateInsufficientGoldPopup(string bodyId)
    {
        CreateShopOfferPopup(bodyId, CurrencyType.Premium);
    }

    private static void CreateShopOfferPopup(string bodyId, CurrencyType currency)
    {
        Popup popup = GetCleanPopup();
        popup.Init(null);
        popup.HideLabel();
        popup.SetBody(bodyId);
        // The orange button opens the shop with the same currency, but only when a MenuControl
        // instance exists. The lambda captures the currency argument.
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"),
            new PopupButtonParams(PopupButton.Variant.Orange, () => { if (MenuControl.instance) MenuControl.instance.ShowShop(currency); }, true, "popup_get_more"));
    }

    public static void CreateRaceImpossiblePopup(Action upgradeAction, Action raceAction)
    {
        Popup popup = GetCleanPopup();
        popup.Init(null);
        popup.SetLabel("difficulty_impossible");
        popup.SetBody("popup_race_impossible");
        // "popup_race_anyway" goes on the grey button with raceAction, and the upgrades label goes
        // on the orange button with upgradeAction.
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, raceAction, true, "popup_race_anyway"),
            new PopupButtonParams(PopupButton.Variant.Orange, upgradeAction, true, "results_banner_upgrades"));
    }

    public static void CreateLowFuelDailyPopup(Action raceAction, Action dailyAction)
    {
        Popup popup = GetCleanPopup();
        popup.Init(null);
        popup.SetLabel("popup_get_fuel");
        popup.SetBody("popup_low_fuel_daily");
        // The grey button races anyway, and the orange button runs dailyAction.
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, raceAction, true, "popup_race_anyway"),
            new PopupButtonParams(PopupButton.Variant.Orange, dailyAction, true, "map_label_daily"));
    }
}
