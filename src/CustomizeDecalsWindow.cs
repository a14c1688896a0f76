/*
 * Paint and decal editor for the current player car. Init wires four OptionCyclers to change
 * handlers. LoadCurrentPlayerCar then reads the car's colors, decals, decal color count and part
 * groups, and picks a mode: when the car has part groups, the part-group cycler replaces the decal
 * cycler and decal color picker. Each change updates the shared showcase preview and then the
 * PlayerCar or the price and use buttons. Buying runs BuyCurrent, then a confirmation popup, then
 * ConfirmBuy, which spends, unlocks, equips and marks the car customized.
 */
using System;
using System.Linq;
using KFFrameworks;
using UnityEngine;

public class CustomizeDecalsWindow : MonoBehaviour
{
    CarShowcase Showcase { get { return MenuControl.instance.mainShowcase; } }

    public OptionCycler colorPicker;
    public OptionCycler decalColorPicker;
    PlayerCar currentPlayerCar;
    public PriceButtonGroup priceButtons;
    public ToggleMenuButton button;
    public DecalBonusDisplay bonusDisplay;

    CarDecalData currentDecal;
    CarDecalData[] decals;
    int currentDecalIndex;

    int[] colorIds;
    int currentColorIndex;

    int maxDecalColorId;
    int currentDecalColorIndex;

    public CompactList decalCompactList;
    public OptionCycler decalCycler;

    public OptionCycler partGroupCycler;
    CarPartGroupData[] partGroups;
    CarPartGroupData currentPartGroup;
    int currentPartGroupIndex;

    bool hasPartGroups;
    /// <summary>
    /// Must run before LoadCurrentPlayerCar so that cycler presses reach the handlers with their
    /// signed step.
    /// </summary>
    public void Init()
    {
        colorPicker.SetChangeAction(ChangeColor);
        decalCycler.SetChangeAction(ChangeDecal);
        decalColorPicker.SetChangeAction(ChangeDecalColor);
        partGroupCycler.SetChangeAction(ChangePartGroup);
    }

    public void LoadCurrentPlayerCar()
    {
        priceButtons.Init();

        // Set first because every Load call below reads currentPlayerCar. LoadPartGroups also sets
        // hasPartGroups, which the branch below depends on.
        currentPlayerCar = CarManager.Instance.CurrentPlayerCar;
        LoadColors(currentPlayerCar.Data.colorIds);
        LoadDecals(currentPlayerCar.Data.decals);
        LoadDecalColors(CarManager.Instance.decalColors.Count);
        LoadPartGroups(currentPlayerCar.Data.partGroups);

        colorPicker.Set(true, true);

        // Decal mode shows both decal controls and hides the part-group cycler; part-group mode
        // does the reverse.
        if (!hasPartGroups)
        {
            decalCycler.Set(true, true);
            decalColorPicker.Set(true, true);
            decalCycler.SetActive(true);
            decalColorPicker.SetActive(true);
            partGroupCycler.SetActive(false);
        }
        else
        {
            partGroupCycler.Set(true, true);
            decalCycler.SetActive(false);
            decalColorPicker.SetActive(false);
            partGroupCycler.SetActive(true);
        }

        Refresh();
    }

    /// <summary>
    /// Redraws the current selection in the active mode; it depends on LoadCurrentPlayerCar having
    /// set currentPartGroup or currentDecal.
    /// </summary>
    void Refresh()
    {
        if (hasPartGroups)
        {
            ShowPartGroup(currentPartGroup.id);
        }
        else
        {
            ShowDecal(currentDecal.decalId);
        }
    }

    public void LoadDecals(CarDecalData[] decals)
    {
        this.decals = decals;

        string currentDecalId = currentPlayerCar.GetCurrentDecalId();

        // A car with no current decal gets its default first, so the lookup below searches for a
        // real id.
        if (string.IsNullOrEmpty(currentDecalId))
        {
            currentPlayerCar.SetCurrentDecalToDefault();
        }

        // Reads the id again after the possible reset; an id not found in decals falls back to
        // index 0.
        currentDecalIndex = Array.FindIndex(decals, d => d.decalId == currentPlayerCar.GetCurrentDecalId());

        if (currentDecalIndex < 0)
        {
            currentDecalIndex = 0;
        }

        string[] decalIds = decals.GetFilteredArray(d => d.decalId);

        decalCompactList.Create(decalIds);
        // Assumes decals has at least one entry, since index 0 is used even when nothing matched.
        decalCompactList.SetItemActive(decalIds[currentDecalIndex]);

        // currentDecal comes from CarManager by the car's stored decal id, not from
        // decals[currentDecalIndex].
        currentDecal = CarManager.Instance.GetCarDecal(currentPlayerCar.carId, currentPlayerCar.GetCurrentDecalId());
    }

    public void ShowDecal(string id)
    {
        currentDecal = CarManager.Instance.GetCarDecal(currentPlayerCar.carId, id);

        // A decal that is equipped or owned hides the price and shows the use button, which is
        // enabled only when the decal is not already equipped.
        bool isCurrentDecal = currentPlayerCar.GetCurrentDecalId() == id;
        bool isOwned = currentPlayerCar.IsDecalOwned(id);

        decalColorPicker.SetActive(id != "1");

        if (isCurrentDecal || isOwned)
        {
            priceButtons.SetActive(false);
            button.Set(true, !isCurrentDecal);

            // Owned decals preview in the player's chosen decal color; unowned ones preview with
            // decal color 0.
            Showcase.SetCurrentCarDecalColorId(currentDecalColorIndex);
        }
        else
        {
            priceButtons.SetActive(true);
            priceButtons.SetPrice(currentDecal.price);
            button.Set(false, false);

            Showcase.SetCurrentCarDecalColorId(0);
        }

        // A positive cashBonus shows the bonus display; zero or less hides it.
        if (currentDecal.cashBonus > 0)
        {
            bonusDisplay.SetActive(true);
            bonusDisplay.SetBonus(currentDecal.cashBonus);
        }
        else
        {
            bonusDisplay.SetActive(false);
        }

        Showcase.SetCurrentCarDecal(currentDecal.decalId);

        decalCompactList.SetItemActive(id);

        DecalData decalData = CarManager.Instance.GetDecal(id);
        // The cycler icon comes from CarManager's decal data for the same id.
        decalCycler.Set(MenuSprites.GetDecalIcon(decalData.iconName), true, true);

        RefreshTutorial();
    }

    void LoadColors(int[] colorsIds)
    {
        colorIds = colorsIds;
        // Array.IndexOf gives -1 when the car's color is not in the list, so index 0 is used.
        currentColorIndex = Array.IndexOf(colorIds, currentPlayerCar.currentColorId);
        if (currentColorIndex < 0) { currentColorIndex = 0; }
    }

    void LoadDecalColors(int count)
    {
        maxDecalColorId = count;
        // The car's stored decal color id is used directly as the index; count is the number of
        // decal colors.
        currentDecalColorIndex = currentPlayerCar.currentDecalColorId;
    }

    void LoadPartGroups(CarPartGroupData[] partGroups)
    {
        // An empty part-group array leaves hasPartGroups false, which puts the window in decal
        // mode.
        if (partGroups.Length > 0)
        {
            string currentUsedPartGroupId = currentPlayerCar.GetCurrentPartGroupId();

            // A missing current part group is replaced by the default and saved to the car before
            // the index lookup.
            if (string.IsNullOrEmpty(currentUsedPartGroupId))
            {
                currentUsedPartGroupId = currentPlayerCar.GetDefaultPartGroupId();
                currentPlayerCar.SetCurrentPartGroup(currentUsedPartGroupId);
            }

            currentPartGroupIndex = Array.FindIndex(partGroups, pg => pg.id == currentUsedPartGroupId);

            if (currentPartGroupIndex < 0)
            {
                currentPartGroupIndex = 0;
            }

            this.partGroups = partGroups;

            string[] partGroupIds = partGroups.GetFilteredArray(pg => pg.id);

            // Rebuilds the shared compact list with part-group ids, replacing the decal ids that
            // LoadDecals put there.
            decalCompactList.Create(partGroupIds);
            decalCompactList.SetItemActive(partGroupIds[currentPartGroupIndex]);

            currentPartGroup = partGroups[currentPartGroupIndex];

            hasPartGroups = true;
        }
        else
        {
            hasPartGroups = false;
        }
    }

    void ShowPartGroup(string id)
    {
        // The shown group is taken from currentPartGroupIndex in the car's data, while id drives
        // the ownership check and the list highlight.
        currentPartGroup = currentPlayerCar.Data.partGroups[currentPartGroupIndex];

        bool isCurrentPartGroup = currentPartGroup.id == currentPlayerCar.GetCurrentPartGroupId();
        bool isOwned = currentPlayerCar.IsPartGroupOwned(id);

        // Same owned-or-price split as ShowDecal, with no decal color change.
        if (isCurrentPartGroup || isOwned)
        {
            priceButtons.SetActive(false);
            button.Set(true, !isCurrentPartGroup);
        }
        else
        {
            priceButtons.SetActive(true);
            priceButtons.SetPrice(currentPartGroup.price);
            button.Set(false, false);
        }

        // Part groups show their win reward cash as the bonus, and only when it is positive.
        if (currentPartGroup.winReward.Cash > 0)
        {
            bonusDisplay.SetActive(true);
            bonusDisplay.SetBonus(currentPartGroup.winReward.Cash);
        }
        else
        {
            bonusDisplay.SetActive(false);
        }

        partGroupCycler.Set(currentPartGroup.displayName, true, true);
        Showcase.SetCurrentCarPartGroupId(currentPlayerCar.carId, currentPartGroup.id);

        decalCompactList.SetItemActive(id);
    }

    void ChangeColor(int change)
    {
        // With no colors the cycler does nothing, which also keeps colorIds from being indexed.
        if (colorIds.Length == 0) { return; }

        currentColorIndex += change;
        currentColorIndex = Helper.ClampRepeat(currentColorIndex, 0, colorIds.Length - 1);

        // Colors are previewed and saved at once with no purchase step, unlike decals and part
        // groups.
        Showcase.SetCurrentCarColorId(colorIds[currentColorIndex]);
        currentPlayerCar.SetColorId(colorIds[currentColorIndex]);

        TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.CustomizeColorChanged);
        RefreshTutorial();

        CarManager.Instance.MarkPlayerCarCustomized();
    }

    void ChangeDecalColor(int change)
    {
        // maxDecalColorId holds the color count, so zero means there is nothing to cycle.
        if (maxDecalColorId == 0) { return; }

        currentDecalColorIndex += change;
        currentDecalColorIndex = Helper.ClampRepeat(currentDecalColorIndex, 0, maxDecalColorId - 1);

        Showcase.SetCurrentCarDecalColorId(currentDecalColorIndex);
        currentPlayerCar.SetDecalColorId(currentDecalColorIndex);
        CarManager.Instance.MarkPlayerCarCustomized();
    }

    void ChangeDecal(int change)
    {
        if (decals.Length == 0) { return; }

        currentDecalIndex += change;
        currentDecalIndex = Helper.ClampRepeat(currentDecalIndex, 0, decals.Length - 1);

        // Browsing only previews; the equipped decal changes only through UseButtonAction or
        // ConfirmBuy.
        ShowDecal(decals[currentDecalIndex].decalId);

        TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.CustomizeDecalChanged);
        RefreshTutorial();
    }

    void ChangePartGroup(int change)
    {
        if (!hasPartGroups) { return; }

        currentPartGroupIndex += change;
        currentPartGroupIndex = Helper.ClampRepeat(currentPartGroupIndex, 0, partGroups.Length - 1);

        ShowPartGroup(partGroups[currentPartGroupIndex].id);
    }

    /// <summary>
    /// Only checks affordability to choose between a confirmation popup and an insufficient-funds
    /// popup; nothing is spent here.
    /// </summary>
    void BuyCurrent()
    {
        if (hasPartGroups)
        {
            if (PlayerData.CanSpendResources(currentPartGroup.price))
            {
                PopupManager.CreateBuyDecalPopup(currentPartGroup.price, ConfirmBuy);
            }
            else
            {
                CreateInsufficientFundsPopup(currentPartGroup.price);
            }

        }
        else if (PlayerData.CanSpendResources(currentDecal.price))
        {
            PopupManager.CreateBuyDecalPopup(currentDecal.price, ConfirmBuy);
        }
        else
        {
            CreateInsufficientFundsPopup(currentDecal.price);
        }
    }

    void ConfirmBuy()
    {
        if (hasPartGroups)
        {
            // Spending is attempted again at confirm time, so funds used up in the meantime lead
            // to the insufficient-funds popup.
            if (PlayerData.TrySpendingResources(currentPartGroup.price))
            {
                // Unlocks, then equips, then Refresh redraws the item as owned and current.
                currentPlayerCar.UnlockPartGroup(currentPartGroup.id);
                currentPlayerCar.SetCurrentPartGroup(currentPartGroup.id);
                Refresh();
                CarManager.Instance.MarkPlayerCarCustomized();
            }
            else
            {
                CreateInsufficientFundsPopup(currentPartGroup.price);
            }
        }
        else
            if (PlayerData.TrySpendingResources(currentDecal.price))
        {
            // Reported before Refresh, whose ShowDecal call runs RefreshTutorial.
            TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.CustomizeDecalBought);

            currentPlayerCar.UnlockDecal(currentDecal.decalId);
            currentPlayerCar.SetCurrentDecal(currentDecal.decalId);

            Refresh();
            CarManager.Instance.MarkPlayerCarCustomized();
        }
        else
        {
            CreateInsufficientFundsPopup(currentDecal.price);
        }
    }

    void CreateInsufficientFundsPopup(Price price)
    {
        CurrencyType currencyType;

        // Chooses the currency by priority: cash if the price has any, else premium, else energy.
        if (price.HasCashPrice())
        {
            currencyType = CurrencyType.Cash;
        }
        else if (price.HasPremiumPrice())
        {
            currencyType = CurrencyType.Premium;
        }
        else
        {
            currencyType = CurrencyType.Energy;
        }

        PopupManager.CreateInsufficientFundsPopup(currencyType);
    }

    void RefreshTutorial()
    {
        CustomizeTutorialStep step = TutorialManager.Instance.CustomizeStep;

        MenuTutorialItems tutI = MenuTutorialItems.instance;

        // Each step shows its own hint and hides the previous one; Inactive and Finished hide all
        // four, and any other value throws.
        switch (step)
        {
            case CustomizeTutorialStep.Inactive:
                tutI.customizeBuy.SetActive(false);
                tutI.customizeLeave.SetActive(false);
                tutI.customizeColor.SetActive(false);
                tutI.customizeDecal.SetActive(false);
                break;
            case CustomizeTutorialStep.Started:
                tutI.customizeColor.SetActive(true);
                break;
            case CustomizeTutorialStep.ChangedColor:
                tutI.customizeColor.SetActive(false);
                tutI.customizeDecal.SetActive(true);
                break;
            case CustomizeTutorialStep.ChangedDecal:
                tutI.customizeDecal.SetActive(false);
                tutI.customizeBuy.SetActive(true);
                tutI.customizeLeave.SetActive(true);
                break;
            case CustomizeTutorialStep.Finished:
                tutI.customizeBuy.SetActive(false);
                tutI.customizeLeave.SetActive(false);
                tutI.customizeColor.SetActive(false);
                tutI.customizeDecal.SetActive(false);
                break;
            default:
                throw new System.ArgumentOutOfRangeException(step.ToString());
        }
    }

    void UseButtonAction()
    {
        // Equips the selection that the use button offered, which ShowDecal or ShowPartGroup
        // showed as owned.
        if (hasPartGroups)
        {
            currentPlayerCar.SetCurrentPartGroup(currentPartGroup.id);
        }
        else
        {
            currentPlayerCar.SetCurrentDecal(currentDecal.decalId);
        }

        Refresh();
        CarManager.Instance.MarkPlayerCarCustomized();
    }

    void BuyWithCashAction()
    {
        // Both buy buttons take the same path; the Price decides what is checked and spent.
        BuyCurrent();
    }

    void BuyWithPremiumAction()
    {
        BuyCurrent();
    }

    string GetTag()
    {
        return "[CustomizeDecalsWindow] ";
    }
}
