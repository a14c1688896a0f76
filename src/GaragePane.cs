/*
 * Garage menu pane that lists the player's owned cars filtered by tier and shows one at a time in
 * the shared showcase, with stats, a use button and a delivery-skip button. WillShow consumes
 * one-shot settings (forced car, forced tier, allowed tiers) to choose the start tier and car.
 * LoadCarsForTier then fills playerCars, and ShowCurrentCar renders the entry at currentCarIndex.
 * The cycler and tier list feed ChangeCar and TierChanged. Getter and setter overrides redirect
 * which car counts as current away from CarManager. HideFinished clears the forced tier, allowed
 * tiers and overrides, so callers must set them again before each show.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.UI;
using UnityEngine;

public class GaragePane : Pane
{
    /// <summary>
    /// Cars for the selected tier, or all owned cars for tier 0; LoadCars replaces the array and
    /// currentCarIndex indexes into it.
    /// </summary>
    private PlayerCar[] playerCars;
    public CompactList tierFilterList;
    public CompactList carList;
    private PlayerCar currentCar;
    private int currentCarIndex;
    public OptionCycler carCycler;
    public StatDisplayGroup statDisplay;
    public GameObject noCars;
    public ToggleMenuButton useButton;
    public TextMesh carCountDisplay;
    public DeliveryButtonGroup deliveryButton;

    /// <summary>
    /// forcedCar is cleared as soon as WillShow reads it; forcedTier is cleared only in
    /// HideFinished.
    /// </summary>
    private string forcedCar;
    private int? forcedTier;
    /// <summary>
    /// Null or empty allows every tier.
    /// </summary>
    private int[] allowedTiers;

    /// <summary>
    /// When set, these replace CarManager's current car for reading and writing; the getter also
    /// decides what the top bar shows.
    /// </summary>
    private Func<PlayerCar> currentCarGetterOverride;
    private Action<PlayerCar> currentCarSetterOverride;

    CarShowcase Showcase {  get { return MenuControl.instance.mainShowcase; } }

    /// <summary>
    /// Re-renders the current entry only; the car list is not reloaded.
    /// </summary>
    public override void Refresh()
    {
        ShowCurrentCar();
    }

    public override void Init()
    {
        base.Init();
        carCycler.SetChangeAction(ChangeCar);
        tierFilterList.SetItemPressedAction(TierChanged);
    }

    protected override void WillShow()
    {
        base.WillShow();

        // A forced car wins over the current car. The tier is then chosen as that car's tier,
        // replaced by a forced tier, then by the first allowed tier if it is not allowed: car tier
        // 3, forced 2, allowed {4,5} gives 4.
        PlayerCar curr;
        if (!String.IsNullOrEmpty(forcedCar))
        {
            curr = CarManager.Instance.GetPlayerCar(forcedCar);
            forcedCar = null;
        }
        else
        {
            curr = GetCurrentPlayerCar();
        }

        int startTier = 1;
        if (curr != null)
        {
            startTier = curr.Data.tier;
        }
        if (forcedTier != null)
        {
            startTier = forcedTier.Value;
        }
        if (!allowedTiers.IsNullOrEmpty() && !allowedTiers.Contains(startTier))
        {
            startTier = allowedTiers[0];
        }

        // Must run before IndexOf, because it replaces playerCars.
        LoadCarsForTier(startTier);

        // A null car, or one outside the loaded tier, is not found and falls back to index 0.
        currentCarIndex = Array.IndexOf(playerCars, curr);
        if (currentCarIndex < 0) currentCarIndex = 0;

        RefreshTopBar();

        Showcase.SetForDealer();
        Showcase.SetActive(name, true);
        ShowCurrentCar();
    }

    PlayerCar GetCurrentPlayerCar()
    {
        if (currentCarGetterOverride != null)
        {
            return currentCarGetterOverride();
        }

        return CarManager.Instance.CurrentPlayerCar;
    }

    void SetCurrentPlayerCar(PlayerCar playerCar)
    {
        if (currentCarSetterOverride != null)
        {
            currentCarSetterOverride(playerCar);
        }
        else
        {
            CarManager.Instance.CurrentPlayerCar = playerCar;
        }
        RefreshTopBar();
        Refresh();

    }

    /// <summary>
    /// Shows the override car in the top bar when a getter override exists; otherwise the bar goes
    /// back to its default car.
    /// </summary>
    void RefreshTopBar()
    {
        if (currentCarGetterOverride != null)
        {
            Menu.PlayerInfo.InfoBar.instance.SetPlayerCar(currentCarGetterOverride());
        }
        else
        {
            Menu.PlayerInfo.InfoBar.instance.ResetCar();
        }
    }
    
    protected override void HideFinished()
    {
        base.HideFinished();
        Showcase.SetActive(name, false);
        forcedTier = null;
        ClearAllowedTiers();
        ClearCurrentCarOverrides();
    }

    public void ForceCar(string carId)
    {
        this.forcedCar = carId;
    }

    public void ForceTier(int tier)
    {
        this.forcedTier = tier;
    }

    public void SetCurrentCarOverrides(Func<PlayerCar> getterOverride, Action<PlayerCar> setterOverride)
    {
        this.currentCarGetterOverride = getterOverride;
        this.currentCarSetterOverride = setterOverride;
    }

    public void ClearCurrentCarOverrides()
    {
        currentCarSetterOverride = null;
        currentCarGetterOverride = null;
    }

    public void SetAllowedTiers(params int[] tiers)
    {
        allowedTiers = tiers;
    }

    public void ClearAllowedTiers()
    {
        allowedTiers = null;
    }

    /// <summary>
    /// Wraps by one list length: with 5 cars, index 4 + 1 becomes 0 and 0 - 1 becomes 4.
    /// </summary>
    private void ChangeCar(int change)
    {
        currentCarIndex += change;
        currentCarIndex = Helper.ClampRepeat(currentCarIndex, 0, playerCars.Length - 1);
        ShowCurrentCar();
    }
    
    private void ShowCurrentCar()
    {
        if (playerCars.Length > 0)
        {
            // Drops any delivery refresh scheduled for the previously shown car; it is scheduled
            // again below if this car is still being delivered.
            this.CancelInvoke(Refresh);

            PlayerCar playerCar = playerCars[currentCarIndex];
            Showcase.ShowCar(playerCar.carId, playerCar.currentColorId, playerCar.GetCurrentDecalId());
            Showcase.SetCurrentCarDecalColorId(playerCar.currentDecalColorId);
            if (playerCar.Data.HasPartGroups())
            {
                Showcase.SetCurrentCarPartGroupId(playerCar.carId, playerCar.GetCurrentPartGroupId());
            }
            
            // The cycler's arrows are enabled only when there is more than one car to step
            // through.
            if (playerCars.Length > 1)
            {
                carCycler.Set(playerCar.Data.displayName, true, true);
            }
            else
            {
                carCycler.Set(playerCar.Data.displayName, false, false);
            }

            
            currentCar = playerCars[currentCarIndex];
            
            // Above 20 cars, a counter replaces the list: index 4 of 25 shows "5 / 25".
            if (!ShouldShowNumericList())
            {
                carList.SetItemActive(currentCar.carId);
            }
            else
            {
                carCountDisplay.text = currentCarIndex + 1 + " / " + playerCars.Length;
            }

            statDisplay.SetActive(true);
            statDisplay.SetBoundsForTier(playerCar.Data.tier);
            statDisplay.Set(playerCars[currentCarIndex].GetCurrentStats());
            statDisplay.SetRating(playerCars[currentCarIndex].GetRating());

            // While a delivery runs, use is disabled and a Refresh is scheduled one second after
            // the remaining delivery time, so the pane switches to the use state by itself.
            if (currentCar.IsBeingDelivered)
            {
                useButton.Set(false, false);
                deliveryButton.SetActive(true);
                deliveryButton.SetDelivery(currentCar.Data.deliverySkipCost, currentCar.DeliverySeconds);
                this.Invoke(Refresh, currentCar.DeliverySeconds+1);
            }
            else
            {
                // The use button's second flag is true only when this car differs from the current
                // car, or when there is no current car.
                PlayerCar curr = GetCurrentPlayerCar();
                if (curr != null)
                {
                    useButton.Set(true, currentCar.carId != curr.carId);
                    deliveryButton.SetActive(false);
                }
                else
                {
                    useButton.Set(true, true);
                    deliveryButton.SetActive(false);
                }
            }
        }
        else
        {
            Showcase.ClearModel();
            carCycler.Set(string.Empty, false, false);
            statDisplay.SetActive(false);
            useButton.Set(false, false);
            deliveryButton.SetActive(false);
        }
    }

    private void CreateList()
    {
        List<string> carIds = new List<string>();
        foreach (PlayerCar car in playerCars)
        {
            carIds.Add(car.carId);
        }
        carList.Create(carIds.ToArray());
    }

    private void LoadAllCars()
    {
        LoadCars(CarManager.Instance.GetPlayerCars());
    }

    /// <summary>
    /// Tier 0 loads every owned car; the tier list highlights the tier by its string id.
    /// </summary>
    private void LoadCarsForTier(int tier)
    {
        if (tier == 0)
        {
            LoadAllCars();
        }
        else
        {
            LoadCars(CarManager.Instance.GetPlayerCarsByTier(tier, true));
        }

        tierFilterList.SetItemActive(tier.ToString());
    }

    /// <summary>
    /// Resets the index to 0. The list is built only for 2 to 20 cars, and the counter is shown
    /// only above 20.
    /// </summary>
    private void LoadCars(PlayerCar[] cars)
    {
        playerCars = cars;

        if (playerCars.Length > 0)
        {
            currentCarIndex = 0;
            noCars.SetActive(false);

            if (playerCars.Length > 1 && !ShouldShowNumericList())
            {
                CreateList();
                carList.SetActive(true);
            }
            else
            {
                carList.SetActive(false);
            }

            carCountDisplay.gameObject.SetActive(ShouldShowNumericList());
        }
        else
        {
            noCars.SetActive(true);
            carList.SetActive(false);
            carCountDisplay.gameObject.SetActive(false);
        }
    }

    #region Events

    private void TierChanged(string tierId)
    {
        // Tier ids must be numeric for int.Parse; a tier outside a non-empty allowed set is
        // ignored and nothing reloads.
        int tier = int.Parse(tierId);
        if (allowedTiers.IsNullOrEmpty() || allowedTiers.Contains(tier))
        {
            LoadCarsForTier(tier);

            ShowCurrentCar();
        }
    }
    
    #endregion Events

    private bool ShouldShowNumericList()
    {
        return playerCars.Length > 20;
    }
    
    private void UseAction()
    {
        SetCurrentPlayerCar(currentCar);
        Refresh();
    }

    private void SkipDeliveryAction()
    {
        // Premium currency is spent first; if the spend fails, only the insufficient-funds popup
        // appears and the delivery is unchanged.
        if (PlayerData.TrySpendingCurrency(CurrencyType.Premium, currentCar.Data.deliverySkipCost))
        {
            DeliverySkipConfirmed();
        }
        else
        {
            PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
        }
    }
    
    private void DeliverySkipConfirmed()
    {
        currentCar.SkipDelivery();
        Refresh();
    }
}
