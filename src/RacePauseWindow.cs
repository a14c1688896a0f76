/*
 * A pause menu made of groups that are shown one at a time through ShowGroup, with button handlers
 * passing quit, resume, restart and shop on to RaceUI. Restart first checks fuel: with enough fuel
 * it opens the restart confirmation, otherwise the fuel group. In the fuel group, a premium refill
 * or a fuel tank extension purchase leads back to the restart confirmation. Once the extension is
 * owned, the extend button is hidden and the fuel buttons move inward.
 */
using UnityEngine;
using MIVEFEN;

public class RacePauseWindow : MonoBehaviour
{
    public RaceUI control;

    public GameObject mainGroup;

    [Space(10)]
    public GameObject fuelGroup;
    public GameObject extendButton;
    public GameObject freeFuelbutton;

    public GameObject confirmShopGroup;

    public GameObject confirmRestartGroup;

    public GameObject noVidGroup;

    public Transform quitButton;
    public Transform restartButton;
    public Transform resumeButton;

    /// <summary>
    /// The layout change moves positions in place, so this flag limits it to one run; without it,
    /// every OnEnable would move the buttons again.
    /// </summary>
    private bool fuelLayoutApplied;

    private void Start()
    {
        PlayerData.FuelTankExtendedEvent += FuelTankExtended;
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void OnDestroy()
    {
        PlayerData.FuelTankExtendedEvent -= FuelTankExtended;
    }

    /// <summary>
    /// Multiplies x by 2/3; for example, 90 becomes 60.
    /// </summary>
    private void Refresh()
    {
        if (PlayerData.FuelTankExtension && !fuelLayoutApplied)
        {
            fuelLayoutApplied = true;
            extendButton.SetActive(false);

            Vector3 freeFuelButton = freeFuelbutton.transform.localPosition;
            freeFuelButton.x /= 3f;
            freeFuelButton.x *= 2f;
            freeFuelbutton.transform.localPosition = freeFuelButton;

            Vector3 fuelGroupPos = fuelGroup.transform.localPosition;
            fuelGroupPos.x /= 3f;
            fuelGroupPos.x *= 2f;
            fuelGroup.transform.localPosition = fuelGroupPos;
        }
    }

    /// <summary>
    /// There is no guard here, so each call multiplies the quit and resume x positions by 2/3 again
    /// (90, then 60, then 40).
    /// </summary>
    public void DisableRestartButton()
    {
        restartButton.gameObject.SetActive(false);

        Vector3 quitPos1 = quitButton.localPosition;
        quitPos1.x /= 3f;
        quitPos1.x *= 2f;
        quitButton.localPosition = quitPos1;

        Vector3 resumePos = resumeButton.localPosition;
        resumePos.x /= 3f;
        resumePos.x *= 2f;
        resumeButton.localPosition = resumePos;
    }

    /// <summary>
    /// Works as a back button: restart confirmation goes to the main group, shop confirmation to
    /// the fuel group, and the fuel group to the main group. Any other state, including the
    /// no-video group, closes the window and returns true. The order of the checks sets which open
    /// group wins.
    /// </summary>
    public bool TryClose()
    {
        if (confirmRestartGroup.activeSelf)
        {
            ShowGroup(mainGroup);
            return false;
        }
        else if (confirmShopGroup.activeSelf)
        {
            ShowGroup(fuelGroup);
            return false;
        }
        else if (fuelGroup.activeSelf)
        {
            ShowGroup(mainGroup);
            return false;
        }
        else
        {
            SetActive(false);
            return true;
        }
    }

    /// <summary>
    /// A value that matches none of the five groups hides them all.
    /// </summary>
    public void ShowGroup(GameObject group)
    {
        mainGroup.SetActive(group == mainGroup);
        fuelGroup.SetActive(group == fuelGroup);
        confirmShopGroup.SetActive(group == confirmShopGroup);
        confirmRestartGroup.SetActive(group == confirmRestartGroup);
        noVidGroup.SetActive(group == noVidGroup);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    private void VidAdFinished(bool rewardEarned)
    {
        if (rewardEarned)
        {
            RestartAction();
        }
    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy; after a purchase it updates the layout and
    /// goes straight to the restart confirmation.
    /// </summary>
    private void FuelTankExtended()
    {
        Refresh();
        ShowGroup(confirmRestartGroup);
    }

    private void RestartAction()
    {
        // Fuel is truncated to an int, so with 2.9 fuel and a cost of 3 the fuel group is shown.
        if (Race.current.raceData.fuelCost <= (int)PlayerData.Fuel)
        {
            ShowGroup(confirmRestartGroup);
        }
        else
        {
            ShowGroup(fuelGroup);
            bool freeFuelEnabled = true;
            // The free-fuel button only appears when the race costs exactly 1 fuel.
            freeFuelbutton.SetActive(Race.current.raceData.fuelCost == 1 && freeFuelEnabled);
        }
    }

    private void QuitAction()
    {
        control.QuitAction();
    }

    private void ResumeAction()
    {
        control.ResumeAction();
    }

    private void CancelShopAction()
    {
        ShowGroup(fuelGroup);
    }

    private void ConfirmShopAction()
    {
        control.QuitToShop();
    }

    private void CancelRestartAction()
    {
        ShowGroup(mainGroup);
    }

    private void ConfirmRestartAction()
    {
        control.Restart();
    }
    private void CloseNoVideo()
    {
        ShowGroup(fuelGroup);
    }

    private void ExtendAction()
    {
        StoreManager.Instance.PurchaseItem("ext_fuel");
    }
    private void CloseAction()
    {
        TryClose();
    }

    private void FreeFuelAction()
    {
    }

    private void RefillAction()
    {
        // A successful premium spend refills the fuel and opens the restart confirmation;
        // otherwise the shop confirmation is offered.
        if (PlayerData.TrySpendingCurrency(CurrencyType.Premium, GameData.instance.mechanic.fullRefillCost))
        {
            AdditionalAnalyticsData.TotalRefillsBought++;
            PlayerData.RefillFuel();
            ShowGroup(confirmRestartGroup);
        }
        else
        {
            ShowGroup(confirmShopGroup);
        }
    }
}
