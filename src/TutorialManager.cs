/*
 * The tutorial's step machine. TutorialEventCompleted moves the main step and the upgrade, mechanic
 * and customize sub-steps along; steps that only explain something show a popup in the menu and
 * move on when it is closed. The steps are saved in the SaveManager under "tutorial".
 */
using System;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    private const string PrefsKey = "tutorial";
    /// <summary>
    /// Written as the first field of the save; Load skips it and reads fields 1 to 4.
    /// </summary>
    private const int SaveVersion = 1;
    private const char SaveSeparator = ';';

    /// <summary>
    /// The Unity bool check treats a destroyed instance as missing, so Instance and Create build a
    /// new one.
    /// </summary>
    private static TutorialManager instance;

    /// <summary>
    /// Raised by every RefreshTut, whether or not the step changed, after the first tier's locks
    /// are rebuilt.
    /// </summary>
    public static event Action StepChangedEvent;

    /// <summary>
    /// The main step and three side lessons, set only inside this class and saved together by Save.
    /// </summary>
    public TutorialStep Step { get; private set; }
    public UpgradeTutorialStep UpgradeStep { get; private set; }
    public MechanicTutorialStep MechanicStep { get; private set; }
    public CustomizeTutorialStep CustomizeStep { get; private set; }

    public int timesFailedOpponentRace;
    public int timesFailedPerfectStart;

    /// <summary>
    /// The open explanation popup; while it is set RefreshTut opens no second one, and InfoClosed
    /// clears it.
    /// </summary>
    private Popup infoPopup;

    /// <summary>
    /// Reading Instance creates the manager on first access, which loads the save and may open a
    /// popup or start a tutorial race.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (!instance)
            {
                Create();
            }
            return instance;
        }
    }

    public static void Create()
    {
        if (!instance)
        {
            instance = CreationHelper.SpawnScriptInstance<TutorialManager>(PersistentAnchor.Get());
            instance.Load();
            instance.RefreshTut();
        }
    }

    public bool IsDone()
    {
        return Step == TutorialStep.TutorialFinished;
    }

    /// <summary>
    /// True only for steps before the current one; this and the other step comparisons rely on
    /// TutorialStep values being in tutorial order.
    /// </summary>
    public bool StepIsDone(TutorialStep step)
    {
        return Step > step;
    }

    /// <summary>
    /// The back key is held back until the first zone race; named menu actions are never restricted.
    /// </summary>
    public bool IsActionRestricted(string actionName)
    {
        return actionName == "escape" && Step < TutorialStep.ZoneRace;
    }

    public void TutorialEventCompleted(TutorialEvent tutorialEvent)
    {
        // A finished upgrade lesson closes on the first event that is not part of the upgrade
        // screen, before that event is handled.
        if (UpgradeStep == UpgradeTutorialStep.Upgraded && tutorialEvent != TutorialEvent.UpgradeBought &&
            tutorialEvent != TutorialEvent.UpgradeChanged && tutorialEvent != TutorialEvent.UpgradesEntered)
        {
            UpgradeStep = UpgradeTutorialStep.Finished;
        }
        switch (tutorialEvent)
        {
            case TutorialEvent.NameChosen:
                MoveFrom(TutorialStep.SoloRace, TutorialStep.ChooseName);
                break;
            case TutorialEvent.SoloRaceFinished:
                MoveFrom(TutorialStep.InitialOpponentRace, TutorialStep.SoloRace);
                break;
            case TutorialEvent.InitialOpponentRaceWon:
                MoveFrom(TutorialStep.RankingRoom, TutorialStep.InitialOpponentRace, TutorialStep.InitialOpponentRaceLost);
                break;
            case TutorialEvent.InitialOpponentRaceLost:
                MoveFrom(TutorialStep.InitialOpponentRaceLost, TutorialStep.InitialOpponentRace);
                break;
            case TutorialEvent.FinishedRaceAfterRanking:
                // Each race after the ranking room moves one step on, from ZeroRacesAfterRanking
                // through TwoRacesAfterRanking; example: at OneRaceAfterRanking, Step + 1 is the
                // next enum value, TwoRacesAfterRanking.
                MoveFrom(Step + 1, TutorialStep.ZeroRacesAfterRanking, TutorialStep.OneRaceAfterRanking, TutorialStep.TwoRacesAfterRanking);
                break;
            case TutorialEvent.ZoneRaceStarted:
                // A start is also accepted from ZoneRaceLost, so a retry after a loss goes back to
                // ZoneRaceStarted.
                MoveFrom(TutorialStep.ZoneRaceStarted, TutorialStep.ZoneRace, TutorialStep.ZoneRaceExplained, TutorialStep.ZoneRaceLost);
                break;
            case TutorialEvent.ZoneRaceWon:
                MoveFrom(TutorialStep.ZoneRaceWon, TutorialStep.ZoneRace, TutorialStep.ZoneRaceExplained, TutorialStep.ZoneRaceStarted);
                break;
            case TutorialEvent.ZoneRaceLost:
                // A zone race loss starts the upgrade lesson only if the main step moved and the
                // upgrade step is still at or below NotStartedCompat.
                if (MoveFrom(TutorialStep.ZoneRaceLost, TutorialStep.ZoneRace, TutorialStep.ZoneRaceExplained, TutorialStep.ZoneRaceStarted) &&
                    UpgradeStep <= UpgradeTutorialStep.NotStartedCompat)
                {
                    UpgradeStep = UpgradeTutorialStep.Started;
                }
                break;
            case TutorialEvent.InfluenceRaceWon:
                MoveFrom(TutorialStep.InfluenceRaceWon, TutorialStep.InfluenceRace, TutorialStep.InfluenceRaceExplained);
                break;
            case TutorialEvent.BossRaceWon:
                MoveFrom(TutorialStep.BossRaceWon, TutorialStep.BossRace, TutorialStep.BossRaceExplained);
                break;
            case TutorialEvent.BossRaceLost:
                MoveFrom(TutorialStep.BossRaceLost, TutorialStep.BossRace, TutorialStep.BossRaceExplained);
                break;
            case TutorialEvent.LostARace:
                // Only the first lost race starts the mechanic lesson, and it jumps the main step
                // forward to VisitMechanic if it is behind; later losses change nothing here.
                if (MechanicStep == MechanicTutorialStep.Default)
                {
                    MechanicStep = MechanicTutorialStep.Started;
                    if (Step < TutorialStep.VisitMechanic)
                    {
                        SetStep(TutorialStep.VisitMechanic);
                    }
                }
                break;
            case TutorialEvent.FreeMechanicUsed:
                MechanicStep = MechanicTutorialStep.FreeMechanicUsed;
                // The mechanic lesson is marked used whatever the step; the main step moves to
                // DailyRace only from the two mechanic steps.
                MoveFrom(TutorialStep.DailyRace, TutorialStep.VisitMechanic, TutorialStep.VisitMechanicExplained);
                break;
            case TutorialEvent.DailyRaceFinished:
                MoveFrom(TutorialStep.TutorialFinished, TutorialStep.DailyRace, TutorialStep.DailyRaceExplained);
                break;
            case TutorialEvent.UpgradesEntered:
                if (UpgradeStep <= UpgradeTutorialStep.Started)
                {
                    UpgradeStep = UpgradeTutorialStep.Explained;
                }
                break;
            case TutorialEvent.UpgradeChanged:
                if (UpgradeStep == UpgradeTutorialStep.Explained)
                {
                    UpgradeStep = UpgradeTutorialStep.Changed;
                }
                break;
            case TutorialEvent.UpgradeBought:
                if (UpgradeStep == UpgradeTutorialStep.Explained || UpgradeStep == UpgradeTutorialStep.Changed)
                {
                    UpgradeStep = UpgradeTutorialStep.Upgraded;
                }
                break;
            case TutorialEvent.CustomizeColorChanged:
                if (CustomizeStep == CustomizeTutorialStep.Started)
                {
                    CustomizeStep = CustomizeTutorialStep.ChangedColor;
                }
                break;
            case TutorialEvent.CustomizeDecalChanged:
                if (CustomizeStep == CustomizeTutorialStep.Started || CustomizeStep == CustomizeTutorialStep.ChangedColor)
                {
                    CustomizeStep = CustomizeTutorialStep.ChangedDecal;
                }
                break;
            case TutorialEvent.CustomizeDecalBought:
            case TutorialEvent.CustomizeLeft:
                // Either event ends a customize lesson in progress; it stays Inactive until
                // SetStep starts it at the end of the main tutorial.
                if (CustomizeStep != CustomizeTutorialStep.Inactive)
                {
                    CustomizeStep = CustomizeTutorialStep.Finished;
                }
                break;
        }
        // Saving runs even when nothing moved; RefreshTut then rebuilds unlocks, raises the event
        // and may open a popup or start a race.
        Save();
        RefreshTut();
    }

    /// <summary>
    /// Moves only if the current step is one of from, and tells the caller whether it moved.
    /// Example: at ZoneRaceExplained, ZoneRaceWon moves to ZoneRaceWon; at InfluenceRace the same
    /// event does nothing.
    /// </summary>
    private bool MoveFrom(TutorialStep next, params TutorialStep[] from)
    {
        if (Array.IndexOf(from, Step) < 0)
        {
            return false;
        }
        SetStep(next);
        return true;
    }

    private void SetStep(TutorialStep step)
    {
        Step = step;
        // Only an Inactive customize lesson is started, so finishing again never restarts it.
        if (step == TutorialStep.TutorialFinished && CustomizeStep == CustomizeTutorialStep.Inactive)
        {
            CustomizeStep = CustomizeTutorialStep.Started;
        }
        Save();
    }

    /// <summary>
    /// The step an explaining step moves on to once its popup is closed, or null for steps that
    /// wait for an event.
    /// </summary>
    private TutorialStep? GetStepAfterInfo()
    {
        // The listed steps move to the next enum value when their popup closes; InfoClosed expects
        // the one after VisitMechanic to be VisitMechanicExplained.
        switch (Step)
        {
            case TutorialStep.RankingRoom:
            case TutorialStep.BuyCar:
            case TutorialStep.BuyCarReceivedMoney:
            case TutorialStep.ZoneRace:
            case TutorialStep.InfluenceRace:
            case TutorialStep.BossRace:
            case TutorialStep.VisitMechanic:
            case TutorialStep.DailyRace:
                return Step + 1;
            // Won steps skip ahead to the next lesson instead of the next enum value.
            case TutorialStep.ZoneRaceWon: return TutorialStep.InfluenceRace;
            case TutorialStep.InfluenceRaceWon: return TutorialStep.BossRace;
            case TutorialStep.BossRaceWon: return TutorialStep.DailyRace;
            default: return null;
        }
    }

    public void RefreshTut()
    {
        // A new save starts at Start and is moved to ChooseName here, which also saves it.
        if (Step == TutorialStep.Start)
        {
            SetStep(TutorialStep.ChooseName);
        }
        RefreshUnlockedRaces();
        if (StepChangedEvent != null)
        {
            StepChangedEvent();
        }
        TutorialStep? next = GetStepAfterInfo();
        // A popup opens only for explaining steps, only when none is open and only in the menu;
        // otherwise the step waits for a later RefreshTut, such as the one ResetPane schedules.
        if (next != null && !infoPopup && MenuControl.instance != null)
        {
            // The step is captured so that a popup closed after the step has already moved on does
            // nothing in InfoClosed.
            TutorialStep shownStep = Step;
            Action moveOn = () => InfoClosed(shownStep, next.Value);
            infoPopup = PopupManager.GetCleanPopup();
            infoPopup.Init(moveOn);
            infoPopup.HideLabel();
            // The body text id comes from the step name, e.g. ZoneRace gives tutorial_zonerace.
            infoPopup.SetBody("tutorial_" + shownStep.ToString().ToLowerInvariant());
            infoPopup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, moveOn, true, "popup_ok"));
        }
        // A tutorial race is started only when no race is running; StartTutorialRace does nothing
        // outside its three steps.
        if (MenuControl.instance != null && Race.current == null)
        {
            StartTutorialRace();
        }
    }

    /// <summary>
    /// The first races are started by the menu itself: the solo race, then the first opponent race
    /// until it is won.
    /// </summary>
    private void StartTutorialRace()
    {
        TutorialRaceData race = null;
        if (Step == TutorialStep.SoloRace)
        {
            race = GameData.instance.tutorialData.soloRace;
        }
        else if (Step == TutorialStep.InitialOpponentRace || Step == TutorialStep.InitialOpponentRaceLost)
        {
            race = GameData.instance.tutorialData.opponentRace;
        }
        if (race != null)
        {
            // Tutorial races always run at tier 1.
            race.Tier = 1;
            MenuControl.instance.GoRace(race);
        }
    }

    /// <summary>
    /// The first tier's race groups open step by step as the tutorial moves on, and all of them
    /// once it is done; they are not saved, the step is.
    /// </summary>
    private void RefreshUnlockedRaces()
    {
        // Every refresh locks the tier and then reapplies each unlock whose step has been reached.
        RaceTier tier = RaceManager.Instance.GetTierData(1);
        if (IsDone())
        {
            tier.UnlockAllRaces();
            return;
        }
        tier.LockAllRaces();
        if (Step >= TutorialStep.ZoneRace)
        {
            tier.UnlockRace(RaceVariant.Zone);
        }
        if (Step >= TutorialStep.InfluenceRace)
        {
            tier.UnlockRace(RaceVariant.Influence);
        }
        if (Step >= TutorialStep.BossRace)
        {
            tier.UnlockRace(RaceVariant.Boss);
        }
        // The mechanic is a flag on the tier, not a race variant, and is set from the step each
        // time.
        tier.mechanicUnlocked = Step >= TutorialStep.VisitMechanic;
        if (Step >= TutorialStep.DailyRace)
        {
            tier.UnlockRace(RaceVariant.Daily);
        }
    }

    private void InfoClosed(TutorialStep shownStep, TutorialStep next)
    {
        infoPopup = null;
        // A stale popup, whose step was already left, only clears the field.
        if (Step != shownStep)
        {
            return;
        }
        // Closing the mechanic explanation also marks the mechanic lesson Explained, never moving
        // it back from a later value.
        if (next == TutorialStep.VisitMechanicExplained && MechanicStep < MechanicTutorialStep.Explained)
        {
            MechanicStep = MechanicTutorialStep.Explained;
        }
        SetStep(next);
        RefreshTut();
    }

    /// <summary>
    /// Called when a menu scene starts; the current step's explanation is shown once the menu has
    /// started, unless it is still open.
    /// </summary>
    public void ResetPane()
    {
        // An upgrade lesson still at Upgraded when a menu scene starts is closed and saved here.
        if (UpgradeStep == UpgradeTutorialStep.Upgraded)
        {
            UpgradeStep = UpgradeTutorialStep.Finished;
            Save();
        }
        // Invoke with zero delay defers RefreshTut rather than running it inside this call; the
        // name string must match the method.
        Invoke("RefreshTut", 0f);
    }

    public void Load()
    {
        // Defaults first, so a missing or empty save gives a fresh tutorial at Start.
        Step = TutorialStep.Start;
        UpgradeStep = UpgradeTutorialStep.None;
        MechanicStep = MechanicTutorialStep.Default;
        CustomizeStep = CustomizeTutorialStep.Inactive;
        string saved = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(saved))
        {
            // Field 0, the save version, is not read; fields 1 to 4 are the four steps as
            // integers, e.g. "1;5;0;0;0" sets the main step to value 5 and the other three to
            // value 0.
            string[] fields = saved.Split(SaveSeparator);
            Step = (TutorialStep)int.Parse(fields[1]);
            UpgradeStep = (UpgradeTutorialStep)int.Parse(fields[2]);
            MechanicStep = (MechanicTutorialStep)int.Parse(fields[3]);
            CustomizeStep = (CustomizeTutorialStep)int.Parse(fields[4]);
        }
    }

    private void Save()
    {
        // Written as version;step;upgrade;mechanic;customize with enum values as integers; Load
        // splits on SaveSeparator, so that constant and these ';' literals must stay the same.
        SaveManager.Instance.SetString(PrefsKey, SaveVersion + ";" + (int)Step + ";" + (int)UpgradeStep + ";" + (int)MechanicStep + ";" + (int)CustomizeStep);
    }
}
