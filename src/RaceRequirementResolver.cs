/*
 * Works out why the chosen car can't enter a race and opens a popup offering a fix.
 * ResolveRequirements builds a RaceRequirementGroup and keeps it in a field. The popup button
 * callbacks read that field later, when the player clicks. Three cases are checked in order: a
 * specific car is required, a rating is required, or only allowed tiers apply. Each confirm action
 * either opens the car shop or selects a car and shows the garage.
 */
using System;
using MIVEFEN.Localization;
using UnityEngine;

[Serializable]
public class RaceRequirementResolver
{
    /// <summary>
    /// Written only by ResolveRequirements and read by every popup callback, so a second resolve
    /// before a click makes the callback act on the newer requirements.
    /// </summary>
    private RaceRequirementGroup currentRaceRequirements;

    public RaceRequirementResolver()
    {
    }

    public void ResolveRequirements(RaceData raceData, CarParams carParams, CarData carData)
    {
        currentRaceRequirements = new RaceRequirementGroup(raceData, carParams, carData);
        if (!string.IsNullOrEmpty(currentRaceRequirements.carRequired))
        {
            var isOwned = CarManager.Instance.IsCarOwned(currentRaceRequirements.carRequired);
            var car = isOwned ? CarManager.Instance.GetPlayerCar(currentRaceRequirements.carRequired) : null;
            // Short-circuiting on isOwned keeps the null car from being dereferenced. An owned car
            // that is still being delivered falls through to the buy popup, as an unowned one
            // does.
            var isBeingDelivered = isOwned && car.IsBeingDelivered;
            
            if (isOwned && !isBeingDelivered)
                SpawnPopup("popup_car_invalid_label", "popup_car_invalid_owned", "popup_car_select",
                    SelectCarForRequirements);
            else
                SpawnPopup("popup_car_invalid_label", "popup_car_invalid_buy", "popup_car_buy",
                    BuySpecificCar);
        }
        else if (currentRaceRequirements.ratingRequired != null)
        {
            if (!currentRaceRequirements.IsTierAllowed(carData.tier))
            {
                // Offers "select" when the player owns at least one car in an allowed tier,
                // otherwise "buy".
                if (CarManager.Instance.GetPlayerCarCountForTiers(currentRaceRequirements.allowedTiers) > 0)
                    SpawnPopup("popup_car_invalid_label", "popup_car_invalid_owned", "popup_car_select",
                        SelectCarForRequirements);
                else
                    SpawnPopup("popup_car_invalid_label", "popup_car_invalid_buy", "popup_car_buy",
                        BuyTierCar);
            }
            else if (carData.ratingBase < currentRaceRequirements.ratingRequired.Value)
            {
                var popup = PopupManager.GetCleanBigCharPopup();
                popup.SetPic("agent");
                // string.Format throws FormatException if a localized template has a bad
                // placeholder; the catch then falls back to a plain localized body key.
                try
                {
                    string bodyText = string.Format(LocalizationManager.GetText("popup_your_overall"), 
                        carParams.Rating.ToString("n0", FormatHelper.numberFormatter));
                    bodyText += "\n";
                    // The rich-text colour tag wraps only the second line and is closed after it.
                    bodyText += "<#E48900>";
                    bodyText += string.Format(LocalizationManager.GetText("popup_max_overall"), 
                        currentRaceRequirements.ratingRequired.Value.ToString("n0", FormatHelper.numberFormatter));
                    bodyText += "</color>";
                    
                    popup.SetBodyExplicit(bodyText);
                }
                catch
                {
                    popup.SetBody("popup_car_invalid_upgradable");
                }

                // The grey button only dismisses. The two orange buttons read ratingRequired from
                // the field at click time, not from a value captured now.
                popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_okay"), new PopupButtonParams(PopupButton.Variant.Orange, 
                        () =>
                        {
                            MenuControl.instance.AutoAdjustAndGoRace(currentRaceRequirements.ratingRequired.Value);
                        }, true, "popup_modified_auto"), 
                    new PopupButtonParams(PopupButton.Variant.Orange, 
                        () =>
                        {
                            MenuControl.instance.ShowQuickUpgrades(currentRaceRequirements.ratingRequired.Value, raceData.targetTime, raceData.Tier);
                        }, true, "popup_modified_manual"));
            }
            else
            {
                // The tier is allowed and the base rating meets the requirement, yet the car is
                // still refused, so only buying is offered.
                SpawnPopup("popup_car_invalid_label", "popup_car_invalid_buy", "popup_car_buy", BuyTierCarUnderRating);
            }
        }
        else
        {
            // No specific car and no rating: the decision depends on allowed tiers alone.
            if (CarManager.Instance.GetPlayerCarCountForTiers(currentRaceRequirements.allowedTiers) > 0)
                SpawnPopup("popup_car_invalid_label", "popup_car_invalid_owned", "popup_car_select",
                    SelectCarForRequirements);
            else
                SpawnPopup("popup_car_invalid_label", "popup_car_invalid_buy", "popup_car_buy",
                    BuyTierCar);
        }
    }

    /// <summary>
    /// Builds a two-button popup: a grey "no thanks" with no action and an orange confirm button
    /// running the given action.
    /// </summary>
    private void SpawnPopup(string label, string body, string confirmButtonLabel, Action confirmButtonAction)
    {
        var popup = PopupManager.GetCleanPopup();
        popup.SetLabel(label);
        popup.SetBody(body);
        popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Grey, null, true, "popup_no_thanks"), new PopupButtonParams(
            PopupButton.Variant.Orange, confirmButtonAction, true, confirmButtonLabel));
        
    }

    private void BuySpecificCar()
    {
        if (currentRaceRequirements != null && currentRaceRequirements.carRequired != null)
        {
            var dealerPane = MenuControl.instance.dealerPane;
            // The dealer pane is configured before the shop pane is shown, so it opens already
            // filtered.
            dealerPane.SetForSpecificCar(currentRaceRequirements.carRequired);
            MenuControl.instance.ShowPane(PaneType.CarShop, true);
        }
    }

    private void BuyTierCar()
    {
        if (currentRaceRequirements != null)
        {
            var dealerPane = MenuControl.instance.dealerPane;
            // Both tier-buy actions open the shop on the highest allowed tier.
            dealerPane.SetForSpecificTier(currentRaceRequirements.GetHighestAllowedTier());
            MenuControl.instance.ShowPane(PaneType.CarShop, true);
        }
    }
    
    private void BuyTierCarUnderRating()
    {
        if (currentRaceRequirements != null)
        {
            var dealerPane = MenuControl.instance.dealerPane;
            dealerPane.SetForSpecificTier(currentRaceRequirements.GetHighestAllowedTier());
            MenuControl.instance.ShowPane(PaneType.CarShop, true);
        }
    }

    private void SelectCarForRequirements()
    {
        if (currentRaceRequirements != null)
        {
            if (currentRaceRequirements.carRequired != null)
            {
                // Switches only when the car is owned; a car still unowned leaves the selection
                // unchanged.
                if (CarManager.Instance.IsCarOwned(currentRaceRequirements.carRequired))
                {
                    CarManager.Instance.CurrentPlayerCarId = currentRaceRequirements.carRequired;
                    MenuControl.instance.RefreshCurrentPane();
                    Menu.PlayerInfo.InfoBar.instance.ResetCar();
                }
            }
            else if (currentRaceRequirements.ratingRequired != null)
            {
                var currentCarParams = CarManager.Instance.CurrentPlayerCar.GetParams();
                var currentCarData = CarManager.Instance.GetCar(currentCarParams.id);
                var isTierAllowed = currentRaceRequirements.IsTierAllowed(currentCarData.tier);
                // If the current car's tier is already allowed, nothing happens here.
                if (!isTierAllowed)
                {
                    ShowCarInGarage(currentRaceRequirements.allowedTiers);
                }
            }
            else
            {
                ShowCarInGarage(currentRaceRequirements.allowedTiers);
            }
        }
    }

    /// <summary>
    /// allowedTiers must hold at least one element: with no best car, the last element is read, and
    /// an empty array throws IndexOutOfRangeException.
    /// </summary>
    public void ShowCarInGarage(int[] allowedTiers)
    {
        var bestCarId = CarManager.Instance.GetBestPlayerCarForTiers(allowedTiers);
        if (string.IsNullOrEmpty(bestCarId))
        {
            // The garage is shown first, then forced to the last listed tier so it opens on that
            // tier's cars.
            MenuControl.instance.ShowPane(PaneType.Garage, true);
            MenuControl.instance.garagePane.ForceTier(allowedTiers[allowedTiers.Length - 1]);
        }
        else
        {
            // The best car is selected and the info bar refreshed before the garage is opened, so
            // the garage shows the new car.
            CarManager.Instance.SelectBestPlayerCarForTiers(allowedTiers);
            Menu.PlayerInfo.InfoBar.instance.ResetCar();
            MenuControl.instance.ShowPane(PaneType.Garage, true);
        }
    }

    private static string GetTag()
    {
        return "[RaceReqResolver] ";
    }
}
