/*
 * Sets up one Tapjoy host object with an offerwall component under it, opens the offerwall on
 * request, and credits premium currency when Tapjoy reports it earned. Init must run before
 * ShowOffers, because the static offerwall is only assigned there; later calls to Init do nothing.
 * The earned-currency, connect-success and connect-failure handlers are attached in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using TapjoyUnity;
using UnityEngine.SceneManagement;

public class TapjoyManager : MonoBehaviour
{
    static bool initialized = false;

    bool viewIsShowing = false;

    static TapjoyOfferwall offerwall;

    public static void Init()
    {
        if (!initialized)
        {
            // The instance is parented under PersistentAnchor.Get() and the offerwall under the
            // instance, so both live and die with that anchor.
            TapjoyManager instance = CreationHelper.SpawnScriptInstance<TapjoyManager>(PersistentAnchor.Get());
            offerwall = CreationHelper.SpawnScriptInstance<TapjoyOfferwall>(instance.transform);
            initialized = true;
        }
    }


    void Start()
    {
        RegisterEvents();
    }

    void OnDestroy()
    {
        DeregisterEvents();
    }

    public static bool IsTapjoyEnabled()
    {
        return true;
    }

    public static void ShowOffers()
    {
        offerwall.ShowOfferwall();
    }

    void HandleOnConnectSuccess()
    {
    }

    void HandleOnConnectFailure()
    {
    }

    /// <summary>
    /// The popup appears only in the Menu scene, but the amount is added to both PlayerData and
    /// ProfileData in every scene.
    /// </summary>
    void HandleOnEarnedCurrency(string currencyName, int amount)
    {
        if (CanShowPopup())
        {
            PopupManager.CreateIAPSuccessPopup(CurrencyType.Premium, amount);
        }

        PlayerData.AddCurrency(CurrencyType.Premium, amount);
        ProfileData.AddPremium(amount);
    }

    void HandleOnViewDidClose(int viewType)
    {
        viewIsShowing = true;
        Options.Mute = viewIsShowing;
    }

    void HandleOnViewWillOpen(int viewType)
    {
        viewIsShowing = false;
        Options.Mute = viewIsShowing;

    }

    void RegisterEvents()
    {
        TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleOnEarnedCurrency;
        TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
        TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
    }

    void DeregisterEvents()
    {
        TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleOnEarnedCurrency;
        TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
        TapjoyUnity.Tapjoy.OnConnectFailure -= HandleOnConnectFailure;
    }

    static bool CanShowPopup()
    {
        return SceneManager.GetActiveScene().name == "Menu";
    }

    static string GetTag()
    {
        return "[" + typeof(TapjoyManager).Name + "] ";
    }
}
