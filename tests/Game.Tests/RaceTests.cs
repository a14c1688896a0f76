/*
 * Builds the race scene and the menu scene in code, drives real races through the game's own
 * classes, and checks results, rewards, saves, pausing, restarting, quitting and the popups that
 * ask for another car. Make and Wire create objects by reflection, filling serialized fields with
 * children down to a given depth. Prefab and MakePrefabs keep art objects under one inactive
 * holder that survives scene loads. Each test first sets Race.current (Race.SetNew or a result)
 * and only then opens a scene, then clears Race.current so the next test starts without it. Clean
 * turns any engine exception logged since the last clear into a failed assert.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The race scene is not written: these tests build it in code as the scene holds it (RaceControl, RaceUI with
// its HUD, two CarHolders, the track variants), fill the other serialized object fields with plain children
// (Wire), and play the race through the game's own classes: the throttle button is held while revving and
// the gear-up button is pressed on the perfect light.
public class RaceTests
{
    /// <summary>
    /// Creates a named object, optionally under parent (local placement kept), adds the requested
    /// component and wires its empty fields; depth counts how many more levels of component
    /// children Wire may create below it.
    /// </summary>
    static Component Make(System.Type type, string name, Transform parent, int depth)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the scene root, as OpenMenu does for MenuAudio.
        if (parent) go.transform.SetParent(parent, false);
        // Asking for Transform yields a bare object whose only added component is a MeshRenderer,
        // and the Transform itself is returned.
        if (type == typeof(Transform)) go.AddComponent<MeshRenderer>();
        Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        Wire(c, c.transform, depth);
        return c;
    }

    /// <summary>
    /// Read by every Wire call; OpenMenu sets it to 0 around its own wiring and back to 4
    /// afterwards.
    /// </summary>
    static int arrayLength = 4; // the race HUD indexes its arrays; the menu's are lists of items

    // Fills the empty serialized fields of o (and of the plain serializable classes it holds) as a scene would.
    static void Wire(object o, Transform at, int depth)
    {
        // Walks from the concrete type up through its bases, stopping at the engine base classes,
        // so private serialized fields declared on game base classes are wired too; DeclaredOnly
        // keeps each field from being seen twice.
        for (System.Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // et is null unless the field is an array.
                System.Type ft = f.FieldType, et = ft.GetElementType();
                // Skips readonly fields, fields neither public nor marked SerializeField, and
                // fields already holding a value, so initializers and values set earlier are kept;
                // value-type fields are never null when boxed and are therefore always skipped.
                if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null) continue;
                // These back references stay null; the tests and the owning objects set them.
                if (ft == typeof(RaceUI) || ft == typeof(RaceControl) || ft == typeof(CarModel) || ft == typeof(CarModelAnimation)) continue; // set by their owners
                // A GameObject field gets a child named after the field, made at depth 0. In the
                // unnumbered branch, a concrete component field other than MonoBehaviour gets a
                // child carrying that component only while depth > 0, wired one level shallower;
                // at depth 0 it stays null.
                if (ft == typeof(GameObject)) f.SetValue(o, Make(typeof(Transform), f.Name, at, 0).gameObject);
                else if (ft == typeof(Material)) f.SetValue(o, new Material());
                else if (ft == typeof(AnimationCurve)) f.SetValue(o, new AnimationCurve());
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(MonoBehaviour) && depth > 0)
                    f.SetValue(o, Make(ft, f.Name, at, depth - 1));
                else if (ft.IsArray)
                {
                    // GameObject arrays are always empty; other arrays get arrayLength slots. With
                    // depth 1 and a component element type, 4 children named field0 to field3 are
                    // made at depth 0; at depth 0 or for non-component elements the slots keep
                    // their default (null or zero).
                    System.Array a = System.Array.CreateInstance(et, et == typeof(GameObject) ? 0 : arrayLength);
                    for (int i = 0; i < a.Length && typeof(Component).IsAssignableFrom(et) && depth > 0; i++) a.SetValue(Make(et, f.Name + i, at, depth - 1), i);
                    f.SetValue(o, a);
                }
                else if (ft.IsClass && ft.IsDefined(typeof(System.SerializableAttribute), false) && !ft.IsGenericType && ft.GetConstructor(System.Type.EmptyTypes) != null && depth > 0)
                {
                    // Serializable non-generic classes with a parameterless constructor are
                    // created and wired at the same depth, so their GameObject and component
                    // fields become children of the owner's transform.
                    object v = System.Activator.CreateInstance(ft);
                    Wire(v, at, depth);
                    f.SetValue(o, v);
                }
            }
    }

    // A prefab is an object under an inactive holder: Instantiate gives an active copy.
    static Transform prefabs;
    /// <summary>
    /// The first call creates the inactive holder; each call builds the component at depth 2 under
    /// it and registers it by path so a load by that path finds it.
    /// </summary>
    static T Prefab<T>(string path) where T : Component
    {
        // A live holder also tells MakePrefabs that the prefabs already exist.
        if (!prefabs)
        {
            prefabs = new GameObject("RaceTestPrefabs").transform;
            prefabs.gameObject.SetActive(false);
            // Keeps the holder through the LoadScene calls in SetTutorial and LeaveScene.
            Object.DontDestroyOnLoad(prefabs);
        }
        T c = (T)Make(typeof(T), path, prefabs, 2);
        Resources.Register(path, c.gameObject);
        return c;
    }

    /// <summary>
    /// The exception list is not cleared here, so each call also fails on anything logged earlier
    /// since the last clear in OpenRaceScene, OpenMenu or a test.
    /// </summary>
    static void Clean()
    {
        Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions.Select(e => e.GetType().Name + " " + e.Message + " " + e.StackTrace)));
    }

    // Clears what earlier tests left (scene objects, a race loader, a paused clock) and sets the tutorial step.
    static void SetTutorial(TutorialStep step)
    {
        TestGame.Start();
        // Destroy does not run at once, so the static is also cleared by hand on the next line,
        // letting a new loader take its place.
        if (RaceLoader.instance) Object.Destroy(RaceLoader.instance.gameObject);
        RaceLoader.instance = null;
        Race.current = null;
        // A race paused by an earlier test could have left the clock stopped.
        Time.timeScale = 1;
        // LoadScene completes only on the next frame, hence the single RunFrame after it.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game_Factory");
        EngineHost.RunFrame();
        // The second field is the tutorial step and the third the upgrade-tutorial step
        // (finished); the other fields are written as given, then Load and RefreshTut read the
        // string back.
        SaveManager.Instance.SetString("tutorial", "1;" + (int)step + ";" + (int)UpgradeTutorialStep.Finished + ";3;4");
        TutorialManager.Instance.Load();
        TutorialManager.Instance.RefreshTut();
    }

    /// <summary>
    /// The colour is the car's first listed one; maxed gives every upgrade at its maximum,
    /// otherwise a default UpgradeVals.
    /// </summary>
    static CarParams PlayerCar(string id, bool maxed = false)
    {
        CarParams p = new CarParams { id = id, colorId = CarManager.Instance.GetCar(id).colorIds[0] };
        p.SetUpgrades(maxed ? UpgradeVals.GetMax() : new UpgradeVals());
        return p;
    }

    // Art prefabs the race and results load (not written here): plain objects of their components.
    internal static void MakePrefabs()
    {
        // Runs once per test run, since the holder is static and kept across scenes.
        if (prefabs) return;
        // Each car model gets length 4, which every copy made from it carries.
        foreach (string model in new[] { "Car_1", "Car_2", "Car_3", "Police_1" }) Prefab<CarModel>("Prefabs/" + model).length = 4f;
        Prefab<CarModelAnimation>("Prefabs/ModelAnimData");
        Prefab<AmbientAudio>("Prefabs/_Ambient");
        Prefab<NormalRaceLoader>("Prefabs/RaceLoaders/RaceLoader");
        // MenuSprites is only made when no asset loads under that name.
        if (!Resources.Load("MenuSprites")) Prefab<MenuSprites>("MenuSprites");
        foreach (string boss in new[] { "boss_1_a", "boss_1_b", "agent", "seller" }) Prefab<Transform>("Sprites/Map/Prefabs/" + boss + "_big");
        for (int i = 1; i <= 3; i++) foreach (string kit in new[] { "Stock", "Sport" }) Prefab<Transform>("PartGroups/Parts/Car_" + i + "/" + kit);
    }

    // The race scene as the scene file would hold it; it starts (Awake) when the root is activated.
    internal static RaceControl OpenRaceScene()
    {
        // Race.current must already be set; the scene reads it once the root becomes active.
        TestGame.Start();
        Time.timeScale = 1;
        MakePrefabs();
        GameObject root = new GameObject("RaceScene");
        // With the root inactive no Awake runs until all references below are set and it is
        // switched on.
        root.SetActive(false);
        RaceControl control = (RaceControl)Make(typeof(RaceControl), "RaceControl", root.transform, 0);
        // Depth 4 so the HUD's nested components (countdown, pause window and their own parts) get
        // children of their own.
        RaceUI ui = (RaceUI)Make(typeof(RaceUI), "RaceUI", root.transform, 4);
        ui.townReflectionObjects = new GameObject[0];
        // Replaces the four null slots Wire would have left with an empty array.
        ui.townReflectionMats = new Material[0];
        // Three countdown groups at 1000, 2000 and 3000.
        ui.countdown.countGroups = new[] { 1000, 2000, 3000 }.Select(t => new RaceCountdown.CountGroup { time = t }).ToArray();
        ui.pauseWindow.control = ui;
        // The main group is shown first and the window then hidden, as a paused-then-resumed
        // window would be.
        ui.pauseWindow.ShowGroup(ui.pauseWindow.mainGroup);
        ui.pauseWindow.SetActive(false);
        Make(typeof(RaceTutorialElements), "tutorial", ui.transform, 1);
        control.ui = ui;
        ui.control = control;
        // 402.3 and 804.7 are a quarter and a half mile in metres, matching distance 0.25 and 0.5.
        control.quarterVariant = new RaceControl.TrackVariant { worldCoordStart = 0, worldCoordEnd = 402.3f, distance = 0.25f };
        control.halfVariant = new RaceControl.TrackVariant { worldCoordStart = 0, worldCoordEnd = 804.7f, distance = 0.5f };
        control.player = new RaceControl.Racer { car = (CarHolder)Make(typeof(CarHolder), "Player", root.transform, 0) };
        control.opponent = new RaceControl.Racer { car = (CarHolder)Make(typeof(CarHolder), "Opponent", root.transform, 0) };
        // Cleared so Clean afterwards reports only what the scene itself raised.
        EngineHost.Exceptions.Clear();
        root.SetActive(true);
        EngineHost.RunFrames(70); // the loader is hidden after a second
        return control;
    }

    // Plays the player's car (revs held mid perfect band, shifts on the perfect light) until the race has ended or the frame count is reached.
    internal static void Drive(RaceControl control, System.Func<bool> until = null, int maxFrames = 60 * 40, bool shift = true)
    {
        // Without until, driving stops when the race is Finished or after maxFrames frames (2400
        // by default).
        until = until ?? (() => control.state == RaceControl.State.Finished);
        CarHolder car = control.player.car;
        EngineHost.RunUntil(() =>
        {
            // Before the start the throttle is held only while RPM is below the middle of the
            // perfect band: with perfectRPM 6000 and perfectMaxRPM 7000 it is pressed below 6500
            // and released at or above it, keeping the revs near 6500.
            if (control.state == RaceControl.State.NotStarted || control.state == RaceControl.State.Revving)
                control.ui.throttle.isPressed = car.simCar.RPM < (car.simCar.CurrentGear.perfectRPM + car.simCar.CurrentGear.perfectMaxRPM).ToInt() / 2;
            else if (shift && car.CurrentPotentialShiftType == Car.ShiftType.Perfect && car.GearNum < car.MaxGear && !car.IsShifting)
                control.ui.SendMessage("GearUpAction");
            // RunUntil runs frames until this returns true or maxFrames is used up; Drive ignores
            // which happened, and callers assert on the state afterwards.
            return until();
        }, maxFrames);
    }

    [Fact]
    public void CareerRaceAgainstAnAIOpponentIsRunToTheFinishAndFillsTheResultAndReplay()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        // First influence race of tier 1, raced with a fully upgraded car 1 so the player should
        // win.
        InfluenceRaceData data = RaceManager.Instance.GetTierData(1).influenceRaceGroup.races[0];
        Race.SetNew(data, PlayerCar("1", true));
        Race race = Race.current;
        RaceControl control = OpenRaceScene();
        Clean();
        // After the 70 opening frames no throttle has been pressed, so the race has not started.
        Assert.Equal(RaceControl.State.NotStarted, control.state);
        Assert.NotNull(control.opponent.car.simCar);

        Drive(control);
        Clean();
        Assert.Equal(RaceControl.State.Finished, control.state);
        Race.Result player = race.playerResult, opponent = race.opponentResult;
        Assert.InRange(player.timeMillis, 8000, 30000);
        Assert.InRange(opponent.timeMillis, 8000, 30000);
        Assert.NotEqual(player.timeMillis, opponent.timeMillis);
        Assert.True(race.HasPlayerWon(), player.timeMillis + " vs " + opponent.timeMillis + " " + opponent.finishSpeed);
        Assert.True(player.perfectStart);
        Assert.True(player.perfectShifts >= 3);
        // No early or late shifts follows from Drive shifting only on the perfect light.
        Assert.Equal(0, player.earlyShifts + player.lateShifts);
        // Finish speeds are whole numbers above 60.
        Assert.True(player.finishSpeed > 60 && player.finishSpeed == Mathf.Floor(player.finishSpeed));
        // The opponent's time and speed are estimated when the player is first; speeds are compared floored (ties).
        Assert.True(opponent.finishSpeed > 60 && opponent.finishSpeed == Mathf.Floor(opponent.finishSpeed));
        Assert.True(player.timeTo60Millis > 0 && player.timeTo60Millis < player.timeMillis);
        // The time to 100 may be missing; when present it comes after the time to 60.
        Assert.True(player.timeTo100Millis == null || player.timeTo100Millis > player.timeTo60Millis);
        Assert.Equal(player.timeMillis, player.replay.time);
        Assert.Equal("1", player.replay.carDescriptor.id);
        Assert.True(player.replay.inputs.Length > 0);
        // Serializing, parsing and serializing again gives the same text.
        Assert.Equal(player.replay.ToJson(false), SimCarReplay.FromJson(player.replay.ToJson(false)).ToJson(false));

        // The overlay takes the player back to the menu.
        EngineHost.RunFrames(90);
        Clean();
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Race.current = null;
    }

    /// <summary>
    /// Clears the race and loads the Menu scene, running one frame so the load completes.
    /// </summary>
    static void LeaveScene()
    {
        Race.current = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        EngineHost.RunFrame();
    }

    [Fact]
    public void SoloTutorialRaceWaitsForPerfectRevsAndDailyChaseIsRacedInThePoliceCar()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.SoloRace);
        // A tutorial solo race: no opponent.
        Race.SetNew(new RaceData { distance = RaceDistance.Quarter, opponent = null, Tier = 1 }, PlayerCar("1"));
        Race race = Race.current;
        RaceControl control = OpenRaceScene();
        // Holding the throttle blindly must leave the race in Revving without starting the
        // countdown.
        control.ui.throttle.isPressed = true;
        EngineHost.RunFrames(5);
        Assert.Equal(RaceControl.State.Revving, control.state);
        Assert.False(control.ui.countdown.IsPlaying());
        // Drives for at most 300 frames until the countdown plays; the revs must then be in the
        // perfect band.
        Drive(control, () => control.ui.countdown.IsPlaying(), 300);
        Assert.Equal(Car.ShiftType.Perfect, control.player.car.CurrentPotentialShiftType);
        Drive(control);
        Clean();
        Assert.Equal(RaceControl.State.Finished, control.state);
        Assert.True(race.HasPlayerWon());
        Assert.True(race.playerResult.perfectStart);
        Assert.InRange(race.playerResult.timeMillis, 8000, 30000);
        // With no opponent the opponent result keeps time 0.
        Assert.Equal(0, race.opponentResult.timeMillis);
        // The clock is back at normal speed once the race has finished.
        Assert.Equal(1f, Time.timeScale);
        LeaveScene();

        SetTutorial(TutorialStep.TutorialFinished);
        DailyRaceData daily = DailyManager.Instance.GetCurrentRace();
        Race.SetNewDailyRace(daily);
        race = Race.current;
        // A daily race takes the player's current car id.
        Assert.Equal(CarManager.Instance.CurrentPlayerCarId, race.playerCarParams.id);
        control = OpenRaceScene();
        // The restart button is hidden in the daily race's pause window.
        Assert.False(control.ui.pauseWindow.restartButton.gameObject.activeSelf);
        // An instantiated prefab is named after its path plus (Clone); "Prefabs/Police_1(Clone)"
        // becomes "Police_1".
        Assert.Equal("Police_1", control.player.car.GetComponentInChildren<CarModel>().name.Replace("Prefabs/", "").Replace("(Clone)", ""));
        Drive(control);
        Clean();
        Assert.Equal(RaceControl.State.Finished, control.state);
        Assert.InRange(race.playerResult.timeMillis, 8000, 30000);
        Assert.InRange(race.opponentResult.timeMillis, 8000, 30000);
        // The winner must be whoever has the lower time.
        Assert.Equal(race.playerResult.timeMillis < race.opponentResult.timeMillis, race.HasPlayerWon());
        LeaveScene();
    }

    [Fact]
    public void RaceIsPausedResumedRefuelledRestartedAndQuit()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        Race.SetNew(RaceManager.Instance.GetTierData(1).influenceRaceGroup.races[0], PlayerCar("1", true));
        Race race = Race.current;
        RaceControl control = OpenRaceScene();
        RaceUI ui = control.ui;
        RacePauseWindow pause = ui.pauseWindow;
        // Drives until more than 2000 of race time has passed.
        Drive(control, () => control.GetPlayerRaceTime() > 2000);

        ui.SendMessage("PauseAction");
        Assert.True(control.isPaused && pause.gameObject.activeSelf);
        int time = control.GetPlayerRaceTime();
        EngineHost.RunFrames(30);
        // While paused the race time stays the same over 30 frames.
        Assert.Equal(time, control.GetPlayerRaceTime());
        pause.SendMessage("ResumeAction");
        Assert.False(control.isPaused || pause.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFrames(30);
        Assert.True(control.GetPlayerRaceTime() > time);

        // Restarting without fuel offers the refill, paid in premium currency.
        ui.SendMessage("PauseAction");
        // Empties fuel and premium currency so restarting cannot be paid for.
        PlayerData.TrySpendingFuel((int)PlayerData.Fuel, false);
        PlayerData.TrySpendingCurrency(CurrencyType.Premium, (int)PlayerData.PremiumCurrency);
        pause.SendMessage("RestartAction");
        Assert.True(pause.fuelGroup.activeSelf && !pause.confirmRestartGroup.activeSelf);
        pause.SendMessage("RefillAction");
        Assert.True(pause.confirmShopGroup.activeSelf);
        // With the shop confirmation open, TryClose returns false and steps back to the fuel
        // group.
        Assert.False(pause.TryClose());
        Assert.True(pause.fuelGroup.activeSelf);
        // Exactly the refill cost, so refilling leaves premium currency at 0 and fuel at its
        // maximum.
        PlayerData.AddCurrency(CurrencyType.Premium, GameData.instance.mechanic.fullRefillCost);
        pause.SendMessage("RefillAction");
        Assert.Equal(0, (int)PlayerData.PremiumCurrency);
        Assert.Equal(PlayerData.MaxFuel, (int)PlayerData.Fuel);
        Assert.True(pause.confirmRestartGroup.activeSelf);
        var scenes = new List<string>();
        // Records every scene loaded from here on to check the restart route.
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (sc, m) => scenes.Add(sc.name);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
        // Confirming forfeits the old race and starts a new Race.current against the same
        // opponent, charging the race's fuel cost once from full fuel.
        pause.SendMessage("ConfirmRestartAction");
        Assert.True(race.forfeited);
        Assert.NotSame(race, Race.current);
        Assert.Same(race.opponent, Race.current.opponent);
        Assert.Equal(PlayerData.MaxFuel - race.raceData.fuelCost, (int)PlayerData.Fuel);
        EngineHost.RunUntil(() => scenes.Contains("Game_Factory"), 300);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded;
        Clean();
        // The restart passes through IntersceneLoader before reaching Game_Factory.
        Assert.Equal(new[] { "IntersceneLoader", "Game_Factory" }, scenes);

        // Quitting forfeits the race and goes back to the menu.
        race = Race.current;
        control = OpenRaceScene();
        // Quitting is tried once the race has started.
        Drive(control, () => control.state == RaceControl.State.Started);
        control.ui.SendMessage("PauseAction");
        control.ui.pauseWindow.SendMessage("QuitAction");
        Assert.True(race.forfeited && !control.isPaused);
        Assert.False(race.HasPlayerWon());
        // The menu must be reached within 120 frames.
        Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu", 120));
        Clean();
        Race.current = null;
    }

    // The menu scene as MenuControl's serialized fields hold it; its Start hands Race.current over.
    static MenuControl OpenMenu()
    {
        // Clears popups left open by earlier tests and marks the daily-rewards redirect as done
        // before building the menu.
        MakePrefabs();
        PopupManager.ClearAll();
        DailyRewardsManager.Instance.hasRedirectedThisSession = true;
        // MenuAudio is made once, at the root, and reused by later menus.
        if (!MenuAudio.instance) Make(typeof(MenuAudio), "MenuAudio", null, 1);
        GameObject go = new GameObject("Menu");
        // Inactive until wired, so its Awake and Start see every field set.
        go.SetActive(false);
        MenuControl menu = go.AddComponent<MenuControl>();
        arrayLength = 0;
        Wire(menu, go.transform, 5);
        arrayLength = 4;
        // The true argument also finds the inactive results pane's children.
        ResultsCarAnim anim = menu.resultsPane.GetComponentInChildren<ResultsCarAnim>(true);
        // One results variant each for a player win and an opponent win.
        anim.playerWonVariants = anim.opponentWonVariants = new[] { new ResultsCarAnim.ResultsCarsVariant() };
        anim.playerBox.AddComponent<Animation>();
        anim.opponentBox.AddComponent<Animation>();
        EngineHost.Exceptions.Clear();
        go.SetActive(true);
        // Each pane is told its own key from the menu's panes dictionary.
        foreach (KeyValuePair<PaneType, Pane> pane in menu.panes) pane.Value.type = pane.Key;
        EngineHost.RunFrames(2);
        return menu;
    }

    [Fact]
    public void FinishedRaceIsRecordedPaidAndSaved()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        RaceManager rm = RaceManager.Instance;
        // The race progress save is kept and written back at the end so later tests see it
        // unchanged.
        string progress = SaveManager.Instance.GetString("RM");
        RaceTier tier = rm.GetTierData(1);
        rm.UnlockedTier = 1;
        // Puts tier 1's boss group on its last step, so winning this race completes the group.
        tier.bossRaceGroup.LoadFromString((tier.bossRaceGroup.MaxStep - 1).ToString());
        Race.SetNew(tier.bossRaceGroup.GetCurrentRace(), PlayerCar("1", true));
        Race race = Race.current;
        // A won result: 12000 against 12500, with 4 perfect shifts and a perfect start.
        race.SetPlayerResult(new Race.Result { timeMillis = 12000, finishSpeed = 110, perfectShifts = 4, perfectStart = true });
        race.SetOpponentResult(new Race.Result { timeMillis = 12500, finishSpeed = 108 });
        int races = rm.TotalRacesCompleted, cash = PlayerData.Cash;
        Reward reward = race.GetTotalReward();
        // Leaving out the decal reward, the cash is the win reward plus 4 shift bonuses plus one
        // start bonus.
        Assert.Equal(race.raceData.winReward.Cash + 4 * race.raceData.idealShiftCashBonus + race.raceData.idealStartCashBonus, reward.Cash - race.GetDecalReward().Cash);

        // Opening the menu hands the race over, which records, pays and saves it.
        MenuControl menu = OpenMenu();
        Clean();
        Assert.True(tier.bossRaceGroup.IsCompleted());
        Assert.Equal(2, rm.UnlockedTier);
        Assert.Equal(races + 1, rm.TotalRacesCompleted);
        Assert.Equal(cash + reward.Cash, (int)PlayerData.Cash);
        Assert.Equal(PaneType.Results, menu.GetCurrentPaneType());
        string saved = SaveManager.Instance.GetString("RM");
        // The saved progress string must begin with 1;2;.
        Assert.StartsWith("1;2;", saved);
        // Resets the boss group and tier in memory, so Load must bring both back from the save.
        tier.bossRaceGroup.LoadFromString("0");
        rm.UnlockedTier = 1;
        rm.Load();
        Assert.True(tier.bossRaceGroup.IsCompleted());
        Assert.Equal(2, rm.UnlockedTier);

        Object.Destroy(menu.gameObject);
        EngineHost.RunFrame();
        Race.current = null;
        SaveManager.Instance.SetString("RM", progress);
        rm.Load();
    }

    [Fact]
    public void WonVersusRaceShowsTheStakeInVersusCurrency()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        // Win and lose rewards are empty, so the only payout is the stake of 40.
        var versus = new VersusRaceData { distance = RaceDistance.Quarter, Tier = 1, betValue = 40, winReward = new Reward(), loseReward = new Reward() };
        versus.opponent = new Opponent { carParams = PlayerCar("2"), rating = 130, name = "Rival" };
        Race.SetNew(versus, PlayerCar("1", true));
        Race.current.SetPlayerResult(new Race.Result { timeMillis = 12000 });
        Race.current.SetOpponentResult(new Race.Result { timeMillis = 12500 });
        int points = PlayerData.VersusCurrency;
        MenuControl menu = OpenMenu();
        // 300 frames for the results pane to show its rewards.
        EngineHost.RunFrames(300);
        Clean();
        ResultsReward bet = menu.resultsPane.GetComponentsInChildren<ResultsReward>(true).First(r => r.name == "betReward");
        // A won bet of 40 is shown and paid as 80 in versus currency.
        Assert.Equal("80", bet.rewardDisplay.text);
        Assert.Equal(points + 80, (int)PlayerData.VersusCurrency);
        Object.Destroy(menu.gameObject);
        EngineHost.RunFrame();
        Race.current = null;
    }

    /// <summary>
    /// Checks the open popup's body text id and presses its second button (index 1), then runs a
    /// frame.
    /// </summary>
    static void Confirm(string body)
    {
        Popup popup = GameObject.Find("Popup").GetComponent<Popup>();
        Assert.Equal(body, popup.bodyDisplay.localizationId);
        popup.ButtonAction(1);
        EngineHost.RunFrame();
    }

    [Fact]
    public void RaceNeedingAnotherCarExplainsWhyAndSelectsOrSellsTheCar()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        // The player's car is restored at the end.
        string carId = CarManager.Instance.CurrentPlayerCarId;
        MenuControl menu = OpenMenu();
        EngineHost.RunFrames(30);
        EngineHost.Exceptions.Clear(); // the main pane's starter pack offer (after a tier is won) has no art built here
        // Every list in the menu gets a plain garage item as its item prefab.
        GameObject item = Prefab<CompactListItem>("GarageListItem").gameObject;
        foreach (CompactList list in menu.GetComponentsInChildren<CompactList>(true)) list.itemPrefab = item;
        RaceTier tier = RaceManager.Instance.GetTierData(1);
        LimitedRaceData limited = tier.limitedRaceGroup.races[0];
        CarParams car1 = PlayerCar("1");
        Assert.False(limited.IsCarValid(car1));
        // The test ends early if the required car is already owned.
        if (CarManager.Instance.IsCarOwned(limited.requiredCarId)) return;
        var resolver = new RaceRequirementResolver();
        // Without the required car the resolver offers to buy it and opens the car shop.
        resolver.ResolveRequirements(limited, car1, CarManager.Instance.GetCar("1"));
        Confirm("popup_car_invalid_buy");
        Assert.Equal(PaneType.CarShop, menu.GetCurrentPaneType());

        CarManager.Instance.BuyCar(limited.requiredCarId, false, 0, true);
        PopupManager.ClearAll();
        // Once the car is owned, confirming selects it, after which it is valid for the race.
        resolver.ResolveRequirements(limited, car1, CarManager.Instance.GetCar("1"));
        Confirm("popup_car_invalid_owned");
        Assert.Equal(limited.requiredCarId, CarManager.Instance.CurrentPlayerCarId);
        Assert.True(limited.IsCarValid(CarManager.Instance.CurrentPlayerCar.GetParams()));

        ModifiedRaceData modified = tier.modifiedGroup.races[0];
        CarManager.Instance.BuyCar("3", true, 0, true);
        PopupManager.ClearAll();
        resolver.ResolveRequirements(modified, CarManager.Instance.CurrentPlayerCar.GetParams(), CarManager.Instance.GetCar("3"));
        Confirm("popup_car_invalid_owned");
        Assert.Equal(PaneType.Garage, menu.GetCurrentPaneType());
        // After the second popup the garage pane is open and the current car is of tier 1.
        Assert.Equal(1, CarManager.Instance.CurrentPlayerCarTier);

        // Over the race's maximum rating: the Auto button tunes the car down to it (then goes on to race).
        CarManager.Instance.CurrentPlayerCarId = "1";
        CarManager.Instance.CurrentPlayerCar.SetAllUpgrades(UpgradeVals.GetMax());
        Assert.False(modified.IsCarValid(CarManager.Instance.CurrentPlayerCar.GetParams()));
        PopupManager.ClearAll();
        // Fuel is refilled before GoRace.
        PlayerData.RefillFuel();
        menu.GoRace(modified);
        // Button 1 of the character popup is the Auto choice.
        GameObject.Find("BigCharacterPopup").GetComponent<Popup>().ButtonAction(1);
        EngineHost.RunFrame();
        Assert.True(modified.IsCarValid(CarManager.Instance.CurrentPlayerCar.GetParams()));
        Assert.True(CarManager.Instance.CurrentPlayerCar.GetParams().Rating <= modified.maxRating);
        Race.current = null;
        Clean();
        CarManager.Instance.CurrentPlayerCarId = carId;
        PopupManager.ClearAll();
        Object.Destroy(menu.gameObject);
        EngineHost.RunFrame();
    }

    [Fact]
    public void WonBossRaceComesBackThroughTheAfterBossLoaderToTheMenuWithItsResults()
    {
        TestGame.Start();
        SetTutorial(TutorialStep.TutorialFinished);
        BossRaceGroup bosses = RaceManager.Instance.GetTierData(1).bossRaceGroup;
        // The boss step and cash are recorded to check the win's progress and payout.
        int step = bosses.CurrentTotalStep, cash = PlayerData.Cash;
        Race.SetNew(bosses.GetCurrentRace(), PlayerCar("1", true));
        Race race = Race.current;
        RaceControl control = OpenRaceScene();
        Drive(control);
        Assert.True(race.HasPlayerWon());
        // A won boss race goes to the AfterBossLoader scene within 300 frames.
        Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "AfterBossLoader", 300));
        // The loader scene is empty here, so its component is added by hand.
        new GameObject("AfterBossLoader").AddComponent<AfterBossLoader>();
        Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu", 300));
        MenuControl menu = OpenMenu();
        Clean();
        Assert.Equal(PaneType.Results, menu.GetCurrentPaneType());
        Assert.Equal(step + 1, bosses.CurrentTotalStep);
        Assert.Equal(cash + race.GetTotalReward().Cash, (int)PlayerData.Cash);
        Object.Destroy(menu.gameObject);
        LeaveScene();
        // Puts the boss group back on its starting step for later tests.
        bosses.LoadFromString(step.ToString());
    }
}
