/*
 * Runs a timed bet negotiation between the player and a simulated opponent. Set resets the state
 * and gives the first turn to the opponent. Each turn restarts a countdown that cancels betting
 * when it reaches zero. On its turn the opponent opens with a random bet, then either accepts a
 * player bet inside its range, gives up after maxAiBetChanges, or counters with the player's bet
 * clamped into its range, which can widen upward. An unchanged proposal finishes betting through
 * the parent pane, while a changed one passes the turn back.
 */
using System;
using UnityEngine;

public class VersusBetWindow : MonoBehaviour
{
    /// <summary>
    /// Only Timeout and OpponentLeft show a popup, and every reason notifies the parent.
    /// </summary>
    public enum BetCancelReason
    {
        Other,
        Timeout,
        OpponentLeft,
        ConnectionLost
    }

    [SerializeField]
    private VersusPane parent;

    private IntRange betRange;

    private IntRange baseAiBetRange;

    private IntRange aiBetRange;

    /// <summary>
    /// The value being edited, kept inside betRange; comparing it with lastProposedBetValue tells
    /// accepting apart from making a counter-offer.
    /// </summary>
    private int betValue;

    private int lastProposedBetValue;

    [SerializeField]
    private MIVEFEN.Localization.TMProFontLabel lastBetDisplay;

    [SerializeField]
    private MIVEFEN.Localization.TMProFontLabel betDisplay;

    [SerializeField]
    private TextMesh betMinDisplay;

    [SerializeField]
    private TextMesh betMaxDisplay;

    [SerializeField]
    private TextMesh betTimeDisplay;

    [SerializeField]
    private VersusReplayItem item;

    [SerializeField]
    private VersusBetSlider slider;

    [SerializeField]
    private MenuButton cancelButton;

    [SerializeField]
    private MenuButton acceptBetButton;

    [SerializeField]
    private TextMesh acceptBetButtonLabel;

    private bool isSomeoneBetting;

    private int betSecondsRemaining;

    [SerializeField]
    private GameObject playerBetGroup;

    [SerializeField]
    private GameObject opponentBetGroup;

    /// <summary>
    /// True while the player is to act; ChangeBetByAI does nothing when called during the player's
    /// turn.
    /// </summary>
    private bool isPlayerBetting = true;

    private int secondsPerPlayerAction = 15;

    private int buttonChangeDelta = 10;

    private bool aiMadeFirstBet;

    private int timesAiChangedBet;

    private int maxAiBetChanges;

    private IntRange allowedBetChange;

    /// <summary>
    /// Betting starts at betRange.min with an empty slider, and the opponent always moves first.
    /// </summary>
    public void Set(VersusReplay replay, IntRange betRange, IntRange aiBetRange, int buttonDelta, int maxAiBetChanges, IntRange allowedBetChange)
    {
        item.Set(replay, false);
        this.betRange = betRange;
        baseAiBetRange = aiBetRange;
        // ChangeBetByAI later changes aiBetRange.max and allowedBetChange.min, while
        // baseAiBetRange is only read as the base for widening.
        this.aiBetRange = aiBetRange.Clone();
        betValue = betRange.min;
        lastProposedBetValue = 0;
        slider.Progress = 0f;
        buttonChangeDelta = buttonDelta;
        aiMadeFirstBet = false;
        timesAiChangedBet = 0;
        this.maxAiBetChanges = maxAiBetChanges;
        this.allowedBetChange = allowedBetChange.Clone();
        StartOpponentTurn();
    }

    private void StartTimer()
    {
        // Each turn gets the full secondsPerPlayerAction, and TickDown counts down from there once
        // per second.
        betSecondsRemaining = secondsPerPlayerAction;
        isSomeoneBetting = true;
        RefreshTime();
        this.ReinvokeRepeating(TickDown, 1f, 1f);
    }

    private void OnEnable()
    {
        // The subscription follows the enabled state, so a disabled window ignores slider changes.
        slider.ChangedEvent += SliderValueChanged;
    }

    private void OnDisable()
    {
        slider.ChangedEvent -= SliderValueChanged;
    }

    public bool IsActive()
    {
        return base.gameObject.activeSelf;
    }

    public void SetActive(bool active)
    {
        base.gameObject.SetActive(active);
    }

    private void SliderValueChanged()
    {
        SliderValueChanged(slider.Progress);
    }

    private void SliderValueChanged(float val)
    {
        // The slider position is mapped to an integer inside betRange.
        betValue = betRange.LerpInt(val);
        Refresh();
    }

    private void AcceptBet()
    {
        parent.BettingFinished(betValue);
        // CancelInvoke stops the countdown and any pending opponent move once the bet is settled.
        this.CancelInvoke();
    }

    private void ChangeBet()
    {
        if (isPlayerBetting)
        {
            lastProposedBetValue = betValue;
            StartOpponentTurn();
        }
    }

    private void StartOpponentTurn()
    {
        isPlayerBetting = false;
        Refresh();
        StartTimer();
        // The opponent answers after a random 1 to 7 seconds, because the integer Random.Range
        // excludes its upper bound, while the countdown also runs during its turn.
        this.Invoke(ChangeBetByAI, UnityEngine.Random.Range(1, 8));
    }

    public void CancelBetting(BetCancelReason reason)
    {
        // Timers are stopped first so no timeout fires after betting has been cancelled.
        this.CancelInvoke();
        if (reason == BetCancelReason.Timeout)
        {
            ShowTimeoutPopup();
        }
        else if (reason == BetCancelReason.OpponentLeft)
        {
            ShowOpponentLeftPopup();
        }
        parent.BettingCancelled();
    }

    private void ChangeBetByAI()
    {
        if (isPlayerBetting)
        {
            return;
        }
        // Every opponent response is counted, including the opening bet, toward maxAiBetChanges.
        timesAiChangedBet++;
        this.CancelInvoke(ChangeBetByAI);
        if (!aiMadeFirstBet)
        {
            aiMadeFirstBet = true;
            // The opening bet is random in aiBetRange with max excluded, so a range of 100..200
            // yields 100 to 199.
            ChangeBetByAI(UnityEngine.Random.Range(aiBetRange.min, aiBetRange.max));
        }
        else if (aiBetRange.ContainsValue(betValue, true))
        {
            // The player's current proposal lies within the opponent's range, so the opponent
            // accepts it.
            parent.BettingFinished(betValue);
        }
        else if (timesAiChangedBet >= maxAiBetChanges)
        {
            // Too many exchanges without agreement are treated as the opponent leaving.
            CancelBetting(BetCancelReason.OpponentLeft);
        }
        else
        {
            // Widening when the player bids above the range: with allowedBetChange 0..50 and a
            // draw of 30, min becomes 30, so later draws fall in 30..50, and aiBetRange.max
            // becomes the base max plus 30. Once min equals max, widening stops.
            if (allowedBetChange.min != allowedBetChange.max && betValue > aiBetRange.max)
            {
                int change = UnityEngine.Random.Range(allowedBetChange.min, allowedBetChange.max + 1);
                allowedBetChange.min = change;
                aiBetRange.max = baseAiBetRange.max + change;
            }
            // The counter-offer is the player's bet pulled into the possibly widened range.
            ChangeBetByAI(aiBetRange.ClampValue(betValue));
        }
    }

    private void ChangeBetByAI(int val)
    {
        betValue = val;
        RefreshSlider();
        // Making the last proposal equal to the value means that pressing accept at once takes
        // this counter-offer.
        lastProposedBetValue = betValue;
        isPlayerBetting = true;
        Refresh();
        StartTimer();
    }

    private void TickDown()
    {
        betSecondsRemaining--;
        RefreshTime();
        if (betSecondsRemaining <= 0)
        {
            TimedOut();
        }
    }

    private void TimedOut()
    {
        CancelBetting(BetCancelReason.Timeout);
    }

    private void ShowTimeoutPopup()
    {
        Popup cleanPopup = PopupManager.GetCleanPopup();
        cleanPopup.Init((Action)null);
        cleanPopup.SetLabel("time_out_vs");
        cleanPopup.SetBody("you_ran_out_of_time_vs");
        cleanPopup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
    }

    private void ShowOpponentLeftPopup()
    {
        Popup cleanPopup = PopupManager.GetCleanPopup();
        cleanPopup.Init((Action)null);
        cleanPopup.HideLabel();
        cleanPopup.SetBody("ai_didnt_accept");
        cleanPopup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
    }

    private void IncrementBetAction()
    {
        // Buttons step by buttonChangeDelta and then clamp: with range 10..500 and delta 10, 495
        // becomes 505 and is clamped to 500.
        betValue += buttonChangeDelta;
        betValue = betRange.ClampValue(betValue);
        RefreshSlider();
    }

    private void DecrementBetAction()
    {
        betValue -= buttonChangeDelta;
        betValue = betRange.ClampValue(betValue);
        RefreshSlider();
    }

    private void AcceptBetAction()
    {
        // The same value as the last proposal accepts; any other value is a counter-offer and
        // hands the turn to the opponent.
        if (betValue == lastProposedBetValue)
        {
            AcceptBet();
        }
        else
        {
            ChangeBet();
        }
    }

    private void CancelBetAction()
    {
        CancelBetting(BetCancelReason.Other);
    }

    private void RefreshSlider()
    {
        slider.Progress = betRange.ILerp(betValue);
    }

    public void Refresh()
    {
        betDisplay.SetLabelText("[vers] " + betValue);
        lastBetDisplay.SetLabelText("[vers] " + lastProposedBetValue);
        betMinDisplay.text = betRange.min.ToString();
        betMaxDisplay.text = betRange.max.ToString();
        // The accept button is hidden when the player cannot afford the current bet.
        bool active = PlayerData.CanSpendCurrency(CurrencyType.Versus, betValue);
        acceptBetButton.SetActive(active);
        // The label says whether pressing will propose a new bet or accept and race.
        acceptBetButtonLabel.text = ((betValue != lastProposedBetValue) ? MIVEFEN.Localization.LocalizationManager.GetText("bet_vs") : MIVEFEN.Localization.LocalizationManager.GetText("race_vs"));
        playerBetGroup.SetActive(isPlayerBetting);
        opponentBetGroup.SetActive(!isPlayerBetting);
        RefreshTime();
    }

    private void RefreshTime()
    {
        // A placeholder is shown until some turn has started the timer.
        betTimeDisplay.text = ((!isSomeoneBetting) ? "-:--" : FormatHelper.FormatSeconds(betSecondsRemaining));
    }
}
