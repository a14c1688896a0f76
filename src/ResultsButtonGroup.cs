/*
 * Chooses the one offer the results screen shows under the race result and points the middle
 * button at it. SetFor first clears the previous offer through SetAllActive. It then picks an
 * offer from the fuel level, whether the player won, the race variant, the car's upgrade state and
 * the session's game count, and uses ShowIAP whenever a specific offer does not apply. The chosen
 * offer activates its icon, refreshes the localized description and stores an action name in
 * middleButton.methodToCall. Hide turns the same objects off plus middleGroup, which SetFor never
 * activates.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class ResultsButtonGroup : MonoBehaviour
{
    public GameObject shareButton;
    public GameObject restartButton;
    
    [Space (10f)]
    public GameObject freeFuelIcon;
    public GameObject refillIcon;
    public GameObject extendIcon;
    public GameObject upgradeIcon;
    public GameObject boostIcon;
    public GameObject dealerIcon;
    public GameObject iapIcon;

    [Space (10f)]
    public GameObject iapGroup;
    public Color iapBarColor;
    public SpriteRenderer iapIconPic;
    public Sprite iapCashSprite;
    public Sprite iapPremiumSprite;
    public Sprite iapComboSprite;
    public SpriteRenderer iapBonusPic;
    public Sprite iap10bonusSprite;
    public Sprite iap15bonusSprite;
    public Sprite iap20bonusSprite;

    [Space (10f)]
    public GameObject middleGroup;
    public MenuButton middleButton;

    public SpriteRenderer bg;
    public TMProLocalizedLabel description;

    /// <summary>
    /// Id of the special item last shown by ShowIAP; nothing shown here clears it, so it keeps its
    /// value after the offer is hidden.
    /// </summary>
    public string currentIAPId;

    public void Hide ()
    {
        SetAllActive (false);
        middleGroup.SetActive (false);
    }

    public void SetFor (bool playerWon, RaceVariant variant, int playerMillis, int opponentMillis)
    {
        // Clearing first keeps icons from an earlier call from staying visible beside the new
        // offer.
        SetAllActive (false);
        bool isFirstView = true;
        // The session's game count drives the rotation for wins below.
        int resultsShown = GameSessionInfo.totalGameCount;
        bool didPlayerUpgrade = CarManager.Instance.CurrentPlayerCar.IsUpgradedToMax();

        if (playerWon && variant != RaceVariant.Zone)
        {
        }
        else
        {
            // Restart appears only after a loss outside Daily and Versus races; no win path turns
            // it on.
            if (!playerWon && variant != RaceVariant.Daily && variant != RaceVariant.Versus)
                restartButton.SetActive (true);
        }

        // Counted on every call, whichever offer is chosen below.
        GameSessionInfo.resultsOfferShownTimes++;
        
        // Low fuel takes precedence over the win and loss logic; players with unlimited fuel never
        // enter this block.
        if ((int) PlayerData.Fuel <= 2 && !PlayerData.UnlimitedFuel)
        {
            if (isFirstView)
            {
                freeFuelIcon.SetActive (true);
                description.Refresh ("results_banner_freefuel");
                middleButton.methodToCall = "FreeFuelAction";
            }
            else if (resultsShown % 2 == 1)
            {
                refillIcon.SetActive (true);
                // Passes the gold tag and the mechanic's full refill cost as arguments for the
                // localized text.
                description.Refresh ("results_banner_refill", new string [2] { "[gold]", GameData.instance.mechanic.fullRefillCost.ToString () });
                middleButton.methodToCall = "RefillAction";
            }
            else if (!PlayerData.FuelTankExtension)
            {
                extendIcon.SetActive (true);
                description.Refresh ("results_banner_extend");
                middleButton.methodToCall = "ExtendAction";
            }
            else
            {
                ShowIAP ();
            }
        }
        else
        {
            if (!playerWon)
            {
                // Ratio above 0.95 means a narrow loss, e.g. opponent 9600 ms against player 10000
                // ms gives 0.96 and offers the boost. A zero playerMillis makes the float quotient
                // infinite, which also passes.
                if ((float) opponentMillis / (float) playerMillis > 0.95f || didPlayerUpgrade)
                {
                    // Daily losses skip the boost and continue, where the Daily check below sends
                    // them to ShowIAP.
                    if (variant != RaceVariant.Daily)
                    {
                        boostIcon.SetActive (true);
                        description.Refresh ("results_banner_boost");
                        middleButton.methodToCall = "MechanicAction";

                        // Returning keeps the upgrade or IAP branch below from overwriting the
                        // boost offer's button target.
                        return;
                    }
                }

                // Upgrades are offered only while the car is below max and the race is not Daily;
                // every other loss ends on the IAP offer.
                if (!didPlayerUpgrade && variant != RaceVariant.Daily)
                {
                    upgradeIcon.SetActive (true);
                    description.Refresh ("results_banner_upgrades");
                    middleButton.methodToCall = "UpgradeAction";
                }
                else
                {
                    ShowIAP ();
                }
            }
            else
            {
                // Wins rotate by game count: 5 gives 1 (IAP), 6 gives 2 (tank extension), 7 gives
                // 3 (upgrades), 8 gives 0 (dealer promotion). Each slot falls back to ShowIAP when
                // its offer does not apply.
                switch (resultsShown % 4)
                {
                    case 1:
                        ShowIAP ();
                        break;
                    
                    case 2:
                        if (!PlayerData.FuelTankExtension && !PlayerData.UnlimitedFuel)
                        {
                            extendIcon.SetActive (true);
                            description.Refresh ("results_banner_extend");
                            middleButton.methodToCall = "ExtendAction";
                        }
                        else
                        {
                            ShowIAP ();
                        }
                        break;

                    case 3:
                        if (!didPlayerUpgrade)
                        {
                            upgradeIcon.SetActive (true);
                            description.Refresh ("results_banner_upgrades");
                            middleButton.methodToCall = "UpgradeAction";
                        }
                        else
                        {
                            ShowIAP ();
                        }
                        break;

                    default:
                        if (PromotionManager.Instance.HasAnySpecialPromotion())
                        {
                            dealerIcon.SetActive (true);
                            description.Refresh ("results_banner_dealer");
                            middleButton.methodToCall = "SpecialPromoAction";
                        }
                        else
                        {
                            ShowIAP ();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Restyles the banner with the IAP colour, then fills it from the special item that ShopData
    /// picks for the clamped unlocked tier and the current cash and premium balances.
    /// </summary>
    void ShowIAP ()
    {
        bg.color = iapBarColor;
        iapGroup.SetActive (true);

        ShopData shopData = GameData.instance.shopData;

        ShopSpecialItemData.Variant promo =
            shopData.GetSpecialItem (RaceManager.Instance.ClampedUnlockedTier,
                (int) PlayerData.Cash,
                (int) PlayerData.PremiumCurrency);

        // "10" and "15" select their matching badges; any other value, null included, shows the 20
        // badge.
        switch (promo.descriptionExtra)
        {
            case "10":
                iapBonusPic.sprite = iap10bonusSprite;
                break;
            
            case "15":
                iapBonusPic.sprite = iap15bonusSprite;
                break;

            default:
                iapBonusPic.sprite = iap20bonusSprite;
                break;
        }

        Reward reward = promo.reward;
        currentIAPId = promo.id;

        // Icon and text follow the reward's contents: both currencies get the combo sprite and
        // text, a single currency gets the shared text with its tag. A reward with neither leaves
        // the earlier icon and description, but the button still targets IAPAction.
        if (reward.Cash > 0 && reward.PremiumCurrency > 0)
        {
            iapIconPic.sprite = iapComboSprite;
            // "n0" formats each amount as a whole number with group separators, using
            // FormatHelper.numberFormatter.
            description.Refresh ("results_banner_iap_combo", new string [4] {
                "[cabl]", reward.Cash.ToString ("n0", FormatHelper.numberFormatter),
                "[gobl]", reward.PremiumCurrency.ToString ("n0", FormatHelper.numberFormatter)
            });
        }
        else if (reward.Cash > 0)
        {
            iapIconPic.sprite = iapCashSprite;
            description.Refresh ("results_banner_iap", new string [2] { "[cabl]", reward.Cash.ToString ("n0", FormatHelper.numberFormatter) });
        }
        else if (reward.PremiumCurrency > 0)
        {
            iapIconPic.sprite = iapPremiumSprite;
            description.Refresh ("results_banner_iap", new string [2] { "[gobl]", reward.PremiumCurrency.ToString ("n0", FormatHelper.numberFormatter) });
        }

        middleButton.methodToCall = "IAPAction";
    }

    /// <summary>
    /// Covers restart, the offer icons and iapGroup; shareButton, iapIcon, middleGroup and the bg
    /// colour are left as they are.
    /// </summary>
    public void SetAllActive (bool active)
    {
        restartButton.SetActive (active);
        freeFuelIcon.SetActive (active);
        refillIcon.SetActive (active);
        extendIcon.SetActive (active);
        upgradeIcon.SetActive (active);
        boostIcon.SetActive (active);
        dealerIcon.SetActive (active);
        iapGroup.SetActive (active);
    }
}
