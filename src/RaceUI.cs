/*
 * Runs the in-race heads-up display. Each frame it reads the throttle button, forwards it to the
 * focused car and RaceControl, and copies car and race state back into the clocks, shift
 * indicator, timer text, progress bars and reflection materials. RaceControl drives it through
 * entry points such as SetCar, SetForRaceState, Flash and FadeOut. A tutorial layer, chosen once
 * in Awake from the TutorialManager step, shows prompts, freezes play with Time.timeScale and
 * restarts the race. Popup buttons reach methods by name through methodToCall.
 */
using System;
using UnityEngine;
using DG.Tweening;

public partial class RaceUI : MonoBehaviour, IEscapeBackable {
    public RaceControl control;
    public MTouchSCamController input;

    [Space (20)]

    public RaceUIBoolButton throttle;
    public NitroButton nitroButton;
    public ShiftButton gearUp;
    public GameObject pauseButton;

    [Space (20)]

    public RaceClock clock;
    public RaceNitro nitroClock;
    /// <summary>
    /// Set only by SetCar. Update skips car work while this is null, but SetForRaceState(Started),
    /// StartNitro and GearUpAction dereference it, so SetCar must run first.
    /// </summary>
    private CarHolder focusedCar;
    /// <summary>
    /// Latch so the first throttle press calls ManualStartCountdown once and later presses only
    /// feed the throttle.
    /// </summary>
    private bool startedRevving;
    public RaceCountdown countdown;
    public RaceProgressBar playerProgressBar;
    public RaceProgressBar opponentProgressBar;
    public TextMesh timeDisplay;
    /// <summary>
    /// Computed once in Awake, so tutorial progress made during this race does not change which
    /// branches run.
    /// </summary>
    private bool tutorialActive;
    private TutorialStep tutorialStep;
    /// <summary>
    /// Counts early shifts in this race. The first two show the too-fast notice and the third opens
    /// the restart popup.
    /// </summary>
    private int tutorialFails;
    private RaceTutorialElements tutorialElements;

    public RacePauseWindow pauseWindow;
    public GameObject overlay;
    public Material overlayMat;
    private Tweener flashTween;
    public GameObject fadeOverlay;
    public GameObject skipIntroCollider;
    public FinishDisplay finishDisplay;
    /// <summary>
    /// Previous frame's shift type and gear, written at the end of Update so the next frame can
    /// detect changes.
    /// </summary>
    private Car.ShiftType lastShiftType;
    private int lastGear;
    private bool suppressFade;
    private bool raceEnding;
    private bool isFirstSession;
    /// <summary>
    /// Indexed by car tier for the opponent bar, so a tier outside 0..5 throws; the player bar
    /// always uses entry 0.
    /// </summary>
    public Color[] progressBarColors = new Color[] {
        new Color(0.72f, 0.72f, 0.72f),
        new Color(0.2f, 0.62f, 0.83f),
        new Color(0.52f, 0.76f, 0.16f),
        new Color(0.93f, 0.7f, 0.2f),
        new Color(0.89f, 0.2f, 0.16f),
        new Color(0.49f, 0.55f, 0.54f),
    };

    public GameObject[] townReflectionObjects;
    public Material[] townReflectionMats;
    /// <summary>
    /// Update sets _Speed to speed times this factor, and alpha to InverseLerp(0,
    /// townReflectionMaxAlphaSpeed, speed) times townReflectionMaxAlpha. At speed 50 that gives
    /// _Speed 5 and alpha 0.5 × 0.15 = 0.075, and from speed 100 upward the alpha stays clamped at
    /// 0.15.
    /// </summary>
    public float townReflectionSpeedFactor = 0.1f;
    public float townReflectionMaxAlpha = 0.15f;
    public float townReflectionMaxAlphaSpeed = 100f;

    private RaceVariant raceVariant;
    /// <summary>
    /// True while the nitro prompt is up; GearUpAction ignores taps until NitroAction clears it.
    /// </summary>
    private bool tutorialNitroShiftBlock;
    public GameObject multiplayerBars;
    public MultiplayerOpponentBox playerBox;
    public MultiplayerOpponentBox opponentBox;
    public GameObject noPause;
    /// <summary>
    /// Keeps a second pause attempt from restarting the no-pause message while it is still shown.
    /// </summary>
    private bool showingNoPause;

    private void Awake() {
        // The tutorial counts as active only if it is not finished and the ZeroRacesAfterRanking
        // step is not yet done.
        tutorialActive = !TutorialManager.Instance.IsDone() && !TutorialManager.Instance.StepIsDone(TutorialStep.ZeroRacesAfterRanking);
        tutorialStep = TutorialManager.Instance.Step;
        tutorialElements = GetComponentInChildren<RaceTutorialElements>();

        // Registered so EscapeButtonAction receives escape presses; OnDestroy deregisters it.
        EscapeButtonHandler.Register(this);
    }

    private void Start() {
        CreateFlashTween();

        raceVariant = Race.current.RaceVariant;
        // Daily and Versus races cannot be restarted from the pause window.
        if (raceVariant == RaceVariant.Daily || raceVariant == RaceVariant.Versus) {
            pauseWindow.DisableRestartButton();
        }

        playerProgressBar.SetBarColor(progressBarColors[0]);

        isFirstSession = GameSessionInfo.IsFirst();

        Race race = Race.current;
        if (race.opponent != null) {
            opponentProgressBar.SetBarColor(progressBarColors[race.opponent.GetCarTier()]);
        }

        if (tutorialActive) {
            // SoloRace shows the rev prompt. InitialOpponentRace shows the perfect-start hint, and
            // any other step shows the keep-green hint, both placed at the clock's perfect point.
            if (tutorialStep == TutorialStep.SoloRace) {
                tutorialElements.rev.SetActive(true);
            } else if (tutorialStep == TutorialStep.InitialOpponentRace) {
                tutorialElements.perfectEssential.SetActive(true);
                tutorialElements.perfectEssential.transform.SetPositionXY(clock.perfectPoint.position);
            } else {
                tutorialElements.keepGreen.SetActive(true);
                tutorialElements.keepGreen.transform.SetPositionXY(clock.perfectPoint.position);
            }

            if (Race.current.RaceVariant == RaceVariant.Tutorial && pauseButton) {
                pauseButton.SetActive(false);
            }
        }

        if (pauseButton && control.IsOldMultiplayerRace()) {
            pauseButton.SetActive(false);
        }

        // Weaker devices only hide the reflection objects. Their materials are still cloned below
        // and updated every frame.
        if (!Device.IsHardwareDecent()) {
            foreach(var obj in townReflectionObjects) {
                obj.SetActive(false);
            }
        }

        if (MultiplayerController.CanUseMultiplayer(raceVariant)) {
            InitMultiplayer();
        }

        // Assumes townReflectionObjects has at least as many entries as townReflectionMats. Each
        // material is cloned so per-frame alpha and speed changes touch only these renderers.
        for(int i = 0; i < townReflectionMats.Length; i++) {
            townReflectionMats[i] = new Material(townReflectionMats[i]);
            townReflectionObjects[i].GetComponent<Renderer>().material = townReflectionMats[i];
        }

        // The flash tween built earlier reads the overlayMat field on every tick, so it picks up
        // this clone.
        overlayMat = new Material(overlayMat);
        overlay.GetComponent<Renderer>().material = overlayMat;
    }

    public void RaceWillEnd() {
        pauseButton.SetActive(false);
    }

    public void FadeFromBlack() {
        fadeOverlay.SetActive(true);
        // Fades the overlay material to alpha 0 over one second, then deactivates the overlay.
        fadeOverlay.GetComponent<Renderer>().material.DOFade(0, 1).OnComplete(HideFadeOverlay);
    }

    private void HideFadeOverlay() {
        if (fadeOverlay) {
            fadeOverlay.SetActive(false);
        }
    }

    /// <summary>
    /// Started enables nitro only when the car has nitro time left, hides the throttle and enables
    /// shifting. Every other state disables both buttons, and an unlisted state throws.
    /// </summary>
    public void SetForRaceState(RaceControl.State state) {
        switch(state) {
            case RaceControl.State.NotStarted:
                nitroButton.pressable = false;
                throttle.SetActive(true);
                gearUp.pressable = false;
                break;
            case RaceControl.State.Revving:
                nitroButton.pressable = false;
                throttle.SetActive(true);
                gearUp.pressable = false;
                break;
            case RaceControl.State.Started:
                nitroButton.pressable = focusedCar.NitroCurrentTime > 0;
                throttle.SetActive(false);
                gearUp.pressable = true;
                clock.RaceStarted();
                break;
            case RaceControl.State.Finished:
                nitroButton.pressable = false;
                throttle.SetActive(false);
                gearUp.pressable = false;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void StartCountdown() {
        // The IsPlaying guard lets Update call this every frame without restarting the countdown.
        // CountdownAlmostFinished is scheduled 2.5 seconds after it starts.
        if (!countdown.IsPlaying()) {
            countdown.Play(CountdownFinished, control.GetTotalRaceTime);
            control.CountdownStarted();
            control.Invoke(control.CountdownAlmostFinished, 2.5f);
        }
    }

    private void CountdownFinished() {
        if (tutorialActive) {
            tutorialElements.keepGreen.SetActive(false);
            if (TutorialManager.Instance.Step == TutorialStep.InitialOpponentRace) {
                // In InitialOpponentRace, a start outside the Perfect zone counts as a failure.
                // While failures stay below maxPerfectRetries, time freezes and a quick-restart
                // popup opens. With a limit of 3, the first two failures show the popup and the
                // third lets the race continue.
                if(focusedCar.CurrentPotentialShiftType != Car.ShiftType.Perfect) {
                    TutorialManager.Instance.timesFailedPerfectStart++;
                    if (TutorialManager.Instance.timesFailedPerfectStart < GameData.instance.tutorialData.maxPerfectRetries) {
                        Time.timeScale = 0f;
                        ShowTutorialPopup("tutorial_perfect_start_try_again", "TutorialQuickRestartAction");
                    }
                }
            }
        }
    }

    public void SetCar(CarHolder car) {
        focusedCar = car;
        clock.SetCar(car);
        // A car without nitro gets a disabled button; otherwise the button starts Ready.
        if (!car.HasNitro) {
            nitroButton.SetDisabled();
        } else {
            nitroButton.SetState(NitroState.Ready);
        }
        nitroClock.SetCar(car);
    }

    public void SetProgresses(float playerProgress, float opponentProgress) {
        playerProgressBar.Set(playerProgress);
        opponentProgressBar.Set(opponentProgress);
    }

    public void SetTime(int time) {
        timeDisplay.text = time.FormatTimeMillis(true);
    }

    /// <summary>
    /// Builds one reusable tween from alpha 1 to 0 with InQuad easing. SetUpdate(true) makes it run
    /// on unscaled time, so it still plays while timeScale is 0. Auto-kill is off and it starts
    /// paused so Flash can restart it. It is rebuilt only if it was killed.
    /// </summary>
    private void CreateFlashTween() {
        if (flashTween == null || !flashTween.IsActive()) {
            flashTween = DOTween.To(progress => overlayMat.SetAlpha((float) progress), 1, 0, 1).SetEase(Ease.InQuad).SetUpdate(true)
                .OnComplete(HideFlashOverlay);
            flashTween.SetAutoKill(false);
            flashTween.Pause();
        }
    }

    private void HideFlashOverlay() {
        if (overlay) {
            overlay.SetActive(false);
        }
    }

    public void Flash(float time) {
        CreateFlashTween();
                    
        overlay.SetActive(true);
        overlayMat.SetAlpha(1);
        // Resets the start value to 1 and the duration to time, then replays from full opacity.
        flashTween.ChangeStartValue(1f, time);
        flashTween.Restart();
    }

    public void FadeOut(float time) {
        // Each call builds a new unscaled tween from 0 to 1. Once SuppressFade has run, calls do
        // nothing for the rest of this instance's life.
        if (!suppressFade) {
            overlay.SetActive(true);
            overlayMat.SetAlpha(0);
            DOTween.To(progress => overlayMat.SetAlpha(progress), 0, 1, time).SetEase(Ease.InQuad).SetUpdate(true);
        }
    }

    public void SuppressFade() {
        suppressFade = true;
        overlay.SetActive(false);
    }

    private void ManualStartCountdown() {
        // Cancels any pending string-based Invoke of this method before starting the race.
        CancelInvoke("ManualStartCountdown");
        startedRevving = true;
        control.StartRace();

        // In the SoloRace tutorial the countdown waits until Update sees the player rev into the
        // Perfect zone.
        if (!tutorialActive || tutorialStep != TutorialStep.SoloRace) {
            StartCountdown();
        }
    }

    private void Update() {
        if (focusedCar) {
            if (!startedRevving && throttle.isPressed) {
                ManualStartCountdown();
            }

            focusedCar.SetThrottle(throttle.isPressed);

            // In top gear the indicator shows VeryEarly instead of the car's potential shift type.
            if (focusedCar.GearNum == focusedCar.MaxGear) {
                gearUp.SetShift(Car.ShiftType.VeryEarly);
            } else {
                gearUp.SetShift(focusedCar.CurrentPotentialShiftType);
            }

            for(int i = 0; i < townReflectionMats.Length; i++) {
                townReflectionMats[i].SetFloat("_Speed", focusedCar.Speed * townReflectionSpeedFactor);
                townReflectionMats[i].SetAlpha(Mathf.InverseLerp(0, townReflectionMaxAlphaSpeed, focusedCar.Speed)* townReflectionMaxAlpha);
            }

            if (tutorialActive) {
                if (tutorialStep == TutorialStep.SoloRace) {
                    // The countdown starts once revving reaches Perfect, and StartCountdown's
                    // guard makes the repeat calls on later frames harmless.
                    if (control.state == RaceControl.State.Revving && focusedCar.CurrentPotentialShiftType == Car.ShiftType.Perfect) {
                        StartCountdown();
                        tutorialElements.rev.SetActive(false);
                    }

                    // At a perfect moment in first gear, time freezes and the shift prompt
                    // appears; GearUpAction restores timeScale.
                    if (control.state == RaceControl.State.Started && focusedCar.CurrentPotentialShiftType == Car.ShiftType.Perfect && focusedCar.GearNum == 1) {
                        clock.ForceRefreshArrow();
                        Time.timeScale = 0f;
                        tutorialElements.shift.SetActive(true);
                    }
                } else if (tutorialStep == TutorialStep.InitialOpponentRace) {
                    if (control.state == RaceControl.State.Started) {
                        tutorialElements.perfectEssential.SetActive(false);
                    }

                    // Entering the Late zone above neutral schedules the gear reminder for one
                    // second later. Leaving Late, or the race finishing, cancels it and hides the
                    // reminder.
                    if (focusedCar.CurrentPotentialShiftType == Car.ShiftType.Late && lastShiftType != Car.ShiftType.Late && focusedCar.GearNum != 0) {
                        this.Reinvoke(TutorialLateNoticeShow, 1);
                        
                    } else if((focusedCar.CurrentPotentialShiftType != Car.ShiftType.Late && lastShiftType == Car.ShiftType.Late) ||  control.state == RaceControl.State.Finished) {
                        this.CancelInvoke(TutorialLateNoticeShow);
                        TutorialLateNoticeHide();
                    }
                }
            }

            if (focusedCar.GearNum != lastGear) {
                clock.GearShifted();
            }
        }

        // Runs even without a focused car, so control.player and control.opponent must exist.
        // Progress is clamped to 0..1 before it reaches the bars.
        SetTime(control.GetPlayerRaceTime());
        SetProgresses(Mathf.Clamp01(control.player.progress), Mathf.Clamp01(control.opponent.progress));
        if (focusedCar) {
            lastShiftType = focusedCar.CurrentPotentialShiftType;
            lastGear = focusedCar.GearNum;
        }
    }

    public void SetForFinished(bool playerWon) {
        // Closes the pause window if the race ends while paused.
        if (control.isPaused) {
            ResumeAction();
        }
    }

    private void StartNitro() {
        focusedCar.StartNitro();
        // NitroEnded is scheduled after the car's nitro time, read just after StartNitro.
        this.Invoke(NitroEnded, focusedCar.NitroCurrentTime);
        nitroButton.SetState(NitroState.Started);
        nitroButton.pressable = false;

        nitroClock.NitroStarted();
    }

    private void NitroEnded() {
        // The button stays disabled after nitro ends; only SetCar sets it back to Ready.
        nitroButton.SetDisabled();
        nitroClock.NitroStopped();
    }

    public void ShowPause() {
        pauseWindow.SetActive(true);
    }

    private void LoadMenu() {
        control.LoadMenu();
    }

    public void SetSkipColliderActive(bool active) {
        skipIntroCollider.SetActive(active);
    }

    public void SetInputActive(bool active) {
        input.Toggle(active);
    }

    public void EscapeButtonAction() {
        // A loaded race loader is hidden first. Otherwise escape toggles pause, but only while
        // input is active.
        if (RaceLoader.instance != null && RaceLoader.instance.isLoaded) {
            RaceLoader.instance.Hide();
        } else if (input.IsActive()) {
            if (control.isPaused) {
                ResumeAction();
            } else {
                PauseAction();
            }
        }
    }

    public void Restart() {
        control.RestartRace();
    }

    public void QuitToShop() {
        control.QuitToShop();
    }

    private void OnDestroy() {
        EscapeButtonHandler.Deregister(this);
        if (flashTween != null) {
            flashTween.Kill();
        }
    }

    private void SkipIntroAction() {
        control.SkipIntroCameras();
    }

    private void GearUpAction() {
        // Shift taps are dropped while the tutorial nitro prompt is showing.
        if (tutorialNitroShiftBlock) {
            return;
        }

        bool success = focusedCar.ShiftUp();
        if (success) {
            clock.UseArrowSpeed();

            if (tutorialActive) {
                // In SoloRace a successful shift resumes time and hides the prompt. A shift type
                // read after ShiftUp that is neither Late nor Perfect schedules the early notice
                // 0.2 seconds later.
                if (tutorialStep == TutorialStep.SoloRace) {
                    Time.timeScale = 1;
                    tutorialElements.shift.SetActive(false);
                    if (focusedCar.CurrentPotentialShiftType != Car.ShiftType.Late && focusedCar.CurrentPotentialShiftType != Car.ShiftType.Perfect) {
                        this.Reinvoke(TutorialEarlyNoticeShow, 0.2f);
                    }
                } else if (tutorialStep == TutorialStep.InitialOpponentRace) {
                    // The early notice applies only above first gear. Reaching third gear with
                    // nitro unused and time left freezes play for the nitro prompt.
                    if (focusedCar.GearNum > 1 && focusedCar.CurrentPotentialShiftType != Car.ShiftType.Late && focusedCar.CurrentPotentialShiftType != Car.ShiftType.Perfect) {
                        this.Reinvoke(TutorialEarlyNoticeShow, 0.2f);
                    }
                    if (focusedCar.GearNum == 3 && !focusedCar.NitroOn && focusedCar.NitroCurrentTime > 0) {
                        TutorialNitroPromptShow();
                    }
                } else {
                    // Later tutorial steps show non-blocking hints at the perfect point: too fast
                    // for early shifts, too late for Late ones, and none for Perfect.
                    if (focusedCar.CurrentPotentialShiftType == Car.ShiftType.Perfect) {
                        tutorialElements.shortTooFast.SetActive(false);
                        tutorialElements.shortTooLate.SetActive(false);
                    } else {
                        if (focusedCar.CurrentPotentialShiftType != Car.ShiftType.Late) {
                            tutorialElements.shortTooFast.SetActive(true);
                            tutorialElements.shortTooFast.transform.SetPositionXY(clock.perfectPoint.position);
                            tutorialElements.shortTooLate.SetActive(false);
                        } else {
                            tutorialElements.shortTooFast.SetActive(false);
                            tutorialElements.shortTooLate.SetActive(true);
                            tutorialElements.shortTooLate.transform.SetPositionXY(clock.perfectPoint.position);
                        }
                    }
                }
            }
        }
    }

    public void ShowTutorialPopup() {
        Time.timeScale = 0f;
        tutorialElements.tutorialRestartPopup.SetActive(true);
        tutorialElements.tutorialPopupButton.methodToCall = "TutorialRestartAction";
    }

    /// <summary>
    /// Like the overload above, these freeze time and open the restart popup. They also set its
    /// text and re-enable input; the last overload also picks the button's action by name.
    /// </summary>
    public void ShowTutorialPopup(string textId) {
        Time.timeScale = 0f;
        tutorialElements.tutorialRestartPopup.SetActive(true);
        tutorialElements.tutorialPopupText.Refresh(textId);
        tutorialElements.tutorialPopupButton.methodToCall = "TutorialRestartAction";
        SetInputActive(true);
    }

    public void ShowTutorialPopup(string textId, string action) {
        Time.timeScale = 0f;
        tutorialElements.tutorialRestartPopup.SetActive(true);
        tutorialElements.tutorialPopupText.Refresh(textId);
        tutorialElements.tutorialPopupButton.methodToCall = action;
        SetInputActive(true);
    }

    private void TutorialEarlyNoticeShow() {
        tutorialFails++;
        Time.timeScale = 0;

        // The SoloRace tap notice has no timer and stays up until TutorialEarlyNoticeHide is
        // called. Other steps hide it after changedTooFastDuration on unscaled time, because
        // timeScale is 0 here. Shifting and pause stay disabled while the notice shows.
        if (tutorialFails < 3) {
            clock.TutorialShiftedTooFast();
            if (TutorialManager.Instance.Step == TutorialStep.SoloRace) {
                tutorialElements.tooFastTap.SetActive(true);
                tutorialElements.tooFastTap.transform.SetPositionXY(clock.perfectPoint.position);
            } else {
                tutorialElements.tooFast.SetActive(true);
                tutorialElements.tooFast.transform.SetPositionXY(clock.perfectPoint.position);
                DOTween.Sequence().AppendInterval(GameData.instance.tutorialData.changedTooFastDuration).OnComplete(TutorialEarlyNoticeHide).SetUpdate(true);
            }
        
            gearUp.pressable = false;
            pauseButton.SetActive(false);
        } else {
            ShowTutorialPopup("tutorial_too_fast_popup");
        }
    }

    private void TutorialEarlyNoticeHide() {
        Time.timeScale = 1;
        clock.TutorialNoticeEnded();
        tutorialElements.tooFast.SetActive(false);
        tutorialElements.tooFastTap.SetActive(false);
        gearUp.pressable = true;
        // The pause button returns only outside the Tutorial variant and old multiplayer races,
        // matching Start.
        pauseButton.SetActive(Race.current.RaceVariant != RaceVariant.Tutorial && !control.IsOldMultiplayerRace());
    }

    private void TutorialLateNoticeShow() {
        tutorialElements.gearShiftReminder.SetActive(true);
    }

    private void TutorialLateNoticeHide() {
        tutorialElements.gearShiftReminder.SetActive(false);
    }

    /// <summary>
    /// Freezes time and blocks shifting until NitroAction runs.
    /// </summary>
    private void TutorialNitroPromptShow() {
        Time.timeScale = 0;
        tutorialElements.nitro.SetActive(true);
        tutorialNitroShiftBlock = true;
    }

    private void TutorialRestartAction() {
        // Reloads the whole map as a restart; timeScale is reset so the new race does not start
        // frozen.
        SetInputActive(false);
        Race.SetRestart();
        RaceLoader.LoadMap();
        Time.timeScale = 1;
    }

    private void TutorialQuickRestartAction() {
        // Restarts the countdown in place without reloading and puts the race back into Revving.
        StartCountdown();
        control.state = RaceControl.State.Revving;
        tutorialElements.tutorialRestartPopup.SetActive(false);
        Time.timeScale = 1;
    }

    private void NitroAction() {
        StartNitro();
        // Reads the live tutorial step, not the cached one. It reports NitroUsed and undoes the
        // prompt's freeze and shift block.
        if (TutorialManager.Instance.Step == TutorialStep.InitialOpponentRace) {
            TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.NitroUsed);
            Time.timeScale = 1;
            tutorialElements.nitro.SetActive(false);
            tutorialNitroShiftBlock = false;
        }
    }

    private void PauseAction() {
        if (control.CanPause()) {
            control.Pause();
            pauseWindow.SetActive(true);
        } else if (control.IsMultiplayerRace() && !showingNoPause) {
            showingNoPause = true;
            noPause.SetActive(true);
            Invoke("HideNoPause", 3);
        }
    }

    private void HideNoPause() {
        noPause.SetActive(false);
        showingNoPause = false;
    }

    public void ResumeAction() {
        // Unpauses only if the pause window agrees to close.
        if (pauseWindow.TryClose()) {
            control.Unpause();
        }
    }

    public void QuitAction() {
        control.QuitToMain();
    }

    private void InitMultiplayer() {
        playerBox.SetRacer(MultiplayerController.instance.currentPlayer);
        opponentBox.SetRacer(MultiplayerController.instance.currentOpponent);
        multiplayerBars.SetActive(true);
    }
}
