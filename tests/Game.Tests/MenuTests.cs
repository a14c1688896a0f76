/*
 * Drives the game's menu code without a scene file. Make creates inactive objects and components,
 * and Wire fills their empty serialized fields with plain child objects by reflection. Prefab
 * registers such objects under resource paths. StartMenu assembles a MenuControl, resets tutorial,
 * popups and fuel, activates it and runs frames. Tests then call private pane methods through
 * Call, press Escape through Input.keysDown, and check pane type, currencies, popups and scene
 * loads. The prefab holder, the registered flag and resource registrations are static and shared,
 * so art and map items are registered once per process.
 */
using System.Reflection;
using System.Linq;
using Menu.PlayerInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The menu scene is not written: these tests build MenuControl and its panes in code, filling every
// serialized object field with a plain child object (Wire), and then drive the game's own pane code.
public class MenuTests
{
    /// <summary>
    /// Inactive holder for every registered prefab. It is kept across scene loads so resources stay
    /// valid after the race scene loads.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// Length given to arrays of Unity objects during wiring. Prefab sets it to 6 and back to 0, so
    /// arrays wired outside Prefab are empty.
    /// </summary>
    static int arrayLength;
    /// <summary>
    /// Set once RegisterArt has run, since its prefabs stay registered for the rest of the process.
    /// </summary>
    static bool registered;
    /// <summary>
    /// Types of the components being wired, innermost on top. A field that could hold any of them
    /// is left null, which stops a child from building another copy of its parent's type without
    /// end.
    /// </summary>
    static readonly Stack<System.Type> wiring = new Stack<System.Type>();

    /// <summary>
    /// The object stays inactive while its fields are wired, so the component's Awake and OnEnable
    /// run only once wiring is complete. Under an inactive parent it stays inactive in the
    /// hierarchy even after SetActive(true).
    /// </summary>
    static Component Make(System.Type type, string name, Transform parent, int depth)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent, false);
        // A Transform cannot be added as a component, so "plain object" requests reuse the
        // object's own transform.
        Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        if (c is TextMesh || c is Transform) go.AddComponent<MeshRenderer>();
        Wire(c, depth);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// With the default depth 2, component fields are filled two levels down. GameObject fields are
    /// filled at every level.
    /// </summary>
    static T Make<T>(Transform parent = null, int depth = 2) where T : Component
    {
        return (T)Make(typeof(T), typeof(T).Name, parent, depth);
    }

    static void Wire(Component c, int depth)
    {
        wiring.Push(c.GetType());
        WireFields(c, depth);
        wiring.Pop();
    }

    static void WireFields(Component c, int depth)
    {
        // Walks from the runtime type up to, not including, MonoBehaviour or Component, so fields
        // declared in game base classes are wired too. DeclaredOnly keeps each field from being
        // seen twice.
        for (System.Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                System.Type ft = f.FieldType;
                // Read-only fields, private fields without SerializeField, and fields already set
                // are skipped. Anything assigned before Wire, such as StartMenu's options pane, is
                // kept.
                if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                // Only MenuControl gets panes built for its Pane fields; other components leave
                // them null so each pane exists once. The same line skips back-references to types
                // still being wired.
                if (typeof(Pane).IsAssignableFrom(ft) && !(c is MenuControl) || wiring.Any(w => ft.IsAssignableFrom(w))) continue;
                // A GameObject field gets a plain child with depth 0. Its own component fields
                // stay empty, but GameObject fields below it are still filled.
                if (ft == typeof(GameObject)) f.SetValue(c, Make(typeof(Transform), f.Name, c.transform, 0).gameObject);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(MonoBehaviour) && depth > 0)
                    f.SetValue(c, Make(ft, f.Name, c.transform, depth - 1));
                else if (ft.IsArray)
                {
                    System.Type et = ft.GetElementType();
                    // Elements are only created for GameObject or concrete component element types
                    // and only while depth is above 0.
                    bool objects = depth > 0 && (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !et.IsAbstract && et != typeof(MonoBehaviour));
                    // Arrays of Unity objects get arrayLength slots. Other element types get empty
                    // arrays. Abstract component arrays keep their slots but no elements.
                    System.Array a = System.Array.CreateInstance(et, typeof(UnityEngine.Object).IsAssignableFrom(et) && depth > 0 ? arrayLength : 0);
                    for (int i = 0; objects && i < a.Length; i++)
                    {
                        // GameObject elements are made as plain objects and stored by their
                        // gameObject. They are named after the field plus index, e.g. "tiers0".
                        Component e = Make(et == typeof(GameObject) ? typeof(Transform) : et, f.Name + i, c.transform, depth - 1);
                        a.SetValue(et == typeof(GameObject) ? (object)e.gameObject : e, i);
                    }
                    f.SetValue(c, a);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, System.Activator.CreateInstance(ft));
            }
    }

    // A prefab is an object under an inactive holder: Instantiate gives an active copy.
    static T Prefab<T>(string path, int depth = 2) where T : Component
    {
        // The holder is created on first use and left inactive, so prefab copies never run game
        // code until instantiated.
        if (!prefabs)
        {
            prefabs = new GameObject("TestPrefabs").transform;
            prefabs.gameObject.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(prefabs);
        }
        arrayLength = 6;
        T c = Make<T>(prefabs, depth);
        arrayLength = 0;
        // Registration lets the game's Resources.Load calls find the object under this path.
        Resources.Register(path, c.gameObject);
        return c;
    }

    static void SetTutorial(TutorialStep step)
    {
        // The step goes in the second field and the finished upgrade tutorial in the third. Load
        // reads the string and RefreshTut applies it.
        SaveManager.Instance.SetString("tutorial", "1;" + (int)step + ";" + (int)UpgradeTutorialStep.Finished + ";3;4");
        TutorialManager.Instance.Load();
        TutorialManager.Instance.RefreshTut();
    }

    static void EnsureAudio()
    {
        // Each piece is created only if missing, so repeated menu starts keep a single ambient
        // prefab and MenuAudio.
        if (!Resources.Load("Prefabs/_Ambient")) Prefab<AmbientAudio>("Prefabs/_Ambient");
        if (!MenuAudio.instance) Make<MenuAudio>();
    }

    // The menu's art prefabs (not written here): plain objects of their components.
    static void RegisterArt()
    {
        // Runs once per process because the prefab holder and registrations outlive each test.
        if (registered) return;
        registered = true;
        Prefab<MenuSprites>("MenuSprites");
        // Reads the GameData.xml copied next to the test binaries. Every mapPicId or picIdOverride
        // gets a "_big" and a "_small" map prefab.
        string data = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "GameData.xml"));
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(data, "<(?:mapPicId|picIdOverride)>(.+?)<"))
            foreach (string size in new[] { "_big", "_small" }) Prefab<Transform>("Sprites/Map/Prefabs/" + m.Groups[1].Value + size);
        Prefab<Transform>("Sprites/Map/Prefabs/agent_big");
        foreach (CarData car in GameData.instance.cars)
        {
            // The car model's wired animData child is destroyed, so registered car models carry no
            // animation data object.
            UnityEngine.Object.DestroyImmediate(Prefab<CarModel>("Prefabs/" + car.modelId).animData.gameObject);
            foreach (CarPartGroupData part in car.partGroups) Prefab<Transform>("PartGroups/" + part.path);
        }
    }

    static MenuControl StartMenu(Race race = null, System.Action<MenuControl> setup = null, TutorialStep step = TutorialStep.TutorialFinished)
    {
        TestGame.Start();
        // Race.current is set before the menu is activated, so the menu sees the finished race
        // when it starts.
        Race.current = race;
        // Any previous menu is destroyed first, so MenuControl.instance refers to the one built
        // here.
        if (MenuControl.instance) UnityEngine.Object.DestroyImmediate(MenuControl.instance.gameObject);
        SetTutorial(step);
        PopupManager.ClearAll();
        PlayerData.RefillFuel();
        DailyRewardsManager.Instance.hasRedirectedThisSession = true;
        EnsureAudio();
        RegisterArt();
        GameObject go = new GameObject("Menu");
        // The menu object stays inactive until panes, wiring and setup are done, so MenuControl's
        // Awake and Start see a complete menu.
        go.SetActive(false);
        MenuControl menu = go.AddComponent<MenuControl>();
        // The options pane is assigned before Wire, which therefore keeps it and builds the other
        // panes at depth 5.
        menu.optionsPane = Make<OptionsPane>(go.transform, 4);
        Make<MenuTutorialItems>(go.transform);
        Wire(menu, 5);
        // Exceptions raised while building are discarded, so Clean only reports those from the
        // menu's own run.
        EngineHost.Exceptions.Clear();
        menu.quitConfirmPopup.SetActive(false);
        // The setup callback runs while the menu is still inactive, so its changes are in place
        // before any menu code runs.
        if (setup != null) setup(menu);
        go.SetActive(true);
        // Panes are read from menu.panes after activation, and each pane gets the type of its
        // dictionary key.
        foreach (KeyValuePair<PaneType, Pane> pane in menu.panes) pane.Value.type = pane.Key;
        EngineHost.RunFrames(30);
        return menu;
    }

    static void Clean()
    {
        // Fails with type, message and stack of every exception the engine host caught since the
        // last clear.
        Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions.Select(e => e.GetType().Name + " " + e.Message + " " + e.StackTrace)));
    }

    static void Call(object target, string method, params object[] args)
    {
        System.Type t = target.GetType();
        while (t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null) t = t.BaseType;
        t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Invoke(target, args);
    }

    [Fact]
    public void PanesPushGoBackOptionsShowNotificationsAndHardwareBackAskToQuitOnMain()
    {
        MenuControl menu = StartMenu();
        Clean();
        Assert.Equal(PaneType.Main, menu.GetCurrentPaneType());
        Assert.True(MenuControl.InputEnabled);
        Call(menu.mainPane, "OptionsAction");
        EngineHost.RunFrame();
        Assert.Equal(PaneType.Options, menu.GetCurrentPaneType());
        Assert.True(menu.optionsPane.gameObject.activeSelf);
        Assert.False(menu.mainPane.gameObject.activeSelf);
        // The option is read first, so the expected label is the opposite state. The second toggle
        // restores the option for later tests.
        bool notifications = Options.NotificationsEnabled;
        Call(menu.optionsPane, "NotificationAction");
        Assert.Equal(notifications ? "Notifications: Off" : "Notifications: On", ((OptionsPane)menu.optionsPane).notificationLabel.Display.text);
        Call(menu.optionsPane, "NotificationAction");
        menu.ShowShop(CurrencyType.Cash);
        Assert.Equal(PaneType.Shop, menu.GetCurrentPaneType());
        // One Escape per frame acts as hardware back: Shop goes back to Options, Options to Main,
        // and on Main the quit confirmation opens.
        Input.keysDown.Add(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.Equal(PaneType.Options, menu.GetCurrentPaneType());
        Input.keysDown.Add(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.Equal(PaneType.Main, menu.GetCurrentPaneType());
        Assert.True(menu.mainPane.gameObject.activeSelf);
        Input.keysDown.Add(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.True(menu.quitConfirmPopup.activeSelf);
        Call(menu, "QuitCancelledAction");
        Assert.False(menu.quitConfirmPopup.activeSelf);
        Clean();
    }

    static List<Popup> Popups()
    {
        // PopupManager's private static queue, in the order the popups were created.
        return (List<Popup>)typeof(PopupManager).GetField("queue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    static void Press(Popup popup, int index)
    {
        // Buttons are counted among all children of the popup. A full down-then-up press is sent,
        // and one frame lets the popup react.
        PopupButton button = popup.GetComponentsInChildren<PopupButton>()[index];
        button.OnTouchDown();
        button.OnTouchUp();
        EngineHost.RunFrame();
    }

    static T Field<T>(object target, string name)
    {
        // Only fields reachable on the runtime type are found; private fields declared on a base
        // class are not.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    static MapPane OpenMap(MenuControl menu)
    {
        RegisterArt();
        // One path stands for all map items and loaders, so they are registered only on the first
        // map opened in the process.
        if (!Resources.Load("Prefabs/MapItems/RaceMapItem"))
        {
            Prefab<RaceMapItem>("Prefabs/MapItems/RaceMapItem");
            Prefab<RankingRaceMapItem>("Prefabs/MapItems/RankingRaceMapItem");
            // The item type is set on the prefab, so every copy the map makes carries it.
            Prefab<BossRaceMapItem>("Prefabs/MapItems/BossRaceMapItem").type = MapItem.Type.RaceBoss;
            Prefab<StreetRaceMapItem>("Prefabs/MapItems/StreetRaceMapItem").type = MapItem.Type.RaceZone;
            Prefab<MechanicMapItem>("Prefabs/MapItems/MechanicItem").type = MapItem.Type.Mechanic;
            Prefab<VersusMapItem>("Prefabs/MapItems/VersusMapItem").type = MapItem.Type.Versus;
            Prefab<RaceLoader>("Prefabs/RaceLoaders/RaceLoader");
            Prefab<BossRaceLoader>("Prefabs/RaceLoaders/BossRaceLoader");
        }
        MapPane map = menu.mapPane;
        int count = RaceManager.Instance.GetTierDatas().Length;
        // One tier and one indicator per tier data, built fresh for every menu. The list and the
        // info bar are pointed back at the map, because Wire leaves Pane references null outside
        // MenuControl.
        map.tiers = Enumerable.Range(0, count).Select(i => Make<MapTier>(map.transform)).ToArray();
        map.tierDisplay.tierIndicators = Enumerable.Range(0, count).Select(i => Make<SpriteRenderer>(map.transform).transform).ToArray();
        map.list.tiers = map.tiers.Select(t => t.transform).ToArray();
        map.list.control = map;
        map.raceInfoBar.control = map;
        Call(menu.mainPane, "PlayAction");
        EngineHost.RunFrame();
        return map;
    }

    [Fact]
    public void MapPicksARaceAndStartsItAfterFuelAndCarChecks()
    {
        MenuControl menu = StartMenu();
        MapPane map = OpenMap(menu);
        Assert.Equal(PaneType.Map, menu.GetCurrentPaneType());
        // On opening, the map has the boss race item selected.
        Assert.Equal(MapItem.Type.RaceBoss, Field<RaceMapItem>(map, "lastSelectedRaceItem").type);
        RaceMapItem item = map.tiers[0].GetRaceItem(MapItem.Type.RaceZone);
        Call(item, "ButtonAction");
        RaceData race = map.currentChosenRace;
        // Map tier index 0 holds tier data 1, so the first tier's zone item must choose that
        // group's current race.
        Assert.Same(RaceManager.Instance.GetTierData(1).zoneRaceGroup.GetCurrentRace(), race);
        Clean();

        // With no fuel left, pressing the race goes to the mechanic instead of starting.
        PlayerData.TrySpendingFuel(PlayerData.Fuel, false);
        Call(item, "ButtonAction");
        Assert.Equal(PaneType.Mechanic, menu.GetCurrentPaneType());
        menu.GoBack();
        Assert.Equal(PaneType.Map, menu.GetCurrentPaneType());
        PlayerData.RefillFuel();
        PopupManager.ClearAll();

        // Allowed tiers are set to "9" only for one press, so the current car is rejected with the
        // invalid-car popup and no race is set.
        race.allowedTiers = "9";
        Call(item, "ButtonAction");
        race.allowedTiers = null;
        Assert.Equal("popup_car_invalid_label", Popups()[0].labelDisplay.localizationId);
        Assert.Null(Race.current);
        PopupManager.ClearAll();

        int fuel = PlayerData.Fuel;
        Call(item, "ButtonAction");
        Assert.False(PopupManager.HasActivePopups());
        Assert.Same(race, Race.current.raceData);
        // Starting the race takes its fuelCost. Example: 10 fuel and cost 1 leave 9.
        Assert.Equal(fuel - race.fuelCost, (int)PlayerData.Fuel);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Game_Factory", 300));
        Clean();
    }

    /// <summary>
    /// Played as it would be after returning from a race scene: the race is set before StartMenu,
    /// so the menu opens on the results.
    /// </summary>
    [Fact]
    public void WonRacePaysOutAndReturnsIntoResultsThenMainAndALostOneOffersUpgrades()
    {
        TestGame.Start();
        RaceData data = RaceManager.Instance.GetTierData(1).zoneRaceGroup.GetCurrentRace();
        Race.SetNew(data, CarManager.Instance.CurrentPlayerCar.GetParams());
        Race race = Race.current;
        // A lower time wins: 12000 ms against 13000 ms is a player win.
        race.playerResult.timeMillis = 12000;
        race.opponentResult.timeMillis = 13000;
        int cash = PlayerData.Cash;
        int games = GameSessionInfo.totalGameCount;
        DailyTasksManager.Instance.MarkPaneSeen();
        // Runs during menu setup. It gives the results animation one variant per outcome and an
        // Animation component on each car box.
        System.Action<MenuControl> resultsArt = m =>
        {
            ResultsCarAnim anim = Field<ResultsCarAnim>(m.resultsPane, "carAnim");
            anim.playerWonVariants = anim.opponentWonVariants = new[] { new ResultsCarAnim.ResultsCarsVariant() };
            anim.playerBox.AddComponent<Animation>();
            anim.opponentBox.AddComponent<Animation>();
        };
        MenuControl menu = StartMenu(race, resultsArt);
        Assert.Equal(PaneType.Results, menu.GetCurrentPaneType());
        // Entering results pays out the race's total cash reward and counts one more game.
        Assert.Equal(cash + race.GetTotalReward().Cash, (int)PlayerData.Cash);
        Assert.Equal(games + 1, GameSessionInfo.totalGameCount);
        Clean();
        // Leaving the results returns to Main and clears the current race.
        menu.GoBack();
        Assert.Equal(PaneType.Main, menu.GetCurrentPaneType());
        Assert.Null(Race.current);
        Clean();

        // A race lost by far is no win for the car, and the results offer upgrades rather than a boost.
        string carId = CarManager.Instance.CurrentPlayerCarId;
        int wins = ProfileData.GetWinsWithCar(carId);
        PlayerData.AddFuel(10);
        Race.SetNew(data, CarManager.Instance.CurrentPlayerCar.GetParams());
        race = Race.current;
        // 15000 ms against 12000 ms is a loss by three seconds.
        race.playerResult.timeMillis = 15000;
        race.opponentResult.timeMillis = 12000;
        menu = StartMenu(race, resultsArt);
        Assert.Equal(PaneType.Results, menu.GetCurrentPaneType());
        Assert.Equal(wins, ProfileData.GetWinsWithCar(carId));
        ResultsButtonGroup buttons = Field<ResultsButtonGroup>(menu.resultsPane, "buttons");
        Assert.True(buttons.upgradeIcon.activeSelf);
        Assert.False(buttons.boostIcon.activeSelf);
        Clean();
    }

    [Fact]
    public void ForfeitedRaceGoesToShopAndIsNotCountedAgainOnReload()
    {
        TestGame.Start();
        InfluenceRaceGroup group = RaceManager.Instance.GetTierData(1).influenceRaceGroup;
        Race.SetNew(group.GetCurrentRace(), CarManager.Instance.CurrentPlayerCar.GetParams());
        Race race = Race.current;
        race.playerResult.timeMillis = 12000;
        race.opponentResult.timeMillis = 13000;
        // Forfeited and quit to shop: the menu opens the shop instead of the results and clears
        // the race.
        race.forfeited = true;
        race.quitToShop = true;
        int games = GameSessionInfo.totalGameCount, step = group.CurrentStep, cash = PlayerData.Cash;
        MenuControl menu = StartMenu(race);
        Assert.Equal(PaneType.Shop, menu.GetCurrentPaneType());
        Assert.Null(Race.current);
        // Starting again with the now-null race checks that the forfeited race is counted once.
        // The group step and cash stay as they were before it.
        StartMenu(Race.current);
        Assert.Equal(games + 1, GameSessionInfo.totalGameCount);
        Assert.Equal(step, group.CurrentStep);
        Assert.Equal(cash, (int)PlayerData.Cash);
        Clean();
    }

    [Fact]
    public void TweetFromTheFreeFuelPanePaysOneFuelOnceIn12Hours()
    {
        MenuControl menu = StartMenu();
        // With no previous tweet time, the first tweet can pay out.
        PlayerPrefs.DeleteKey("PrevTweetTimeTicks");
        PlayerData.TrySpendingFuel(2, false);
        int fuel = PlayerData.Fuel;
        menu.ShowMechanic(MechanicPane.Mode.Fuel);
        Call(menu.mechanicPane, "FreeFuelAction");
        // FreeFuelAction is called before Tweet. The tweet pays one fuel and shows one popup, and
        // sharing has ended when Tweet returns.
        menu.mechanicPane.Tweet();
        Assert.Equal(fuel + 1, (int)PlayerData.Fuel);
        Assert.Equal("You received 1 fuel refill!", Popups().Single().bodyDisplay.text);
        Assert.False(SocialMedia.isSharing);
        // A second tweet right after pays nothing, so the fuel stays one above the start.
        menu.mechanicPane.Tweet();
        Assert.Equal(fuel + 1, (int)PlayerData.Fuel);
        Clean();
    }

    [Fact]
    public void PopupsQueueAndAnswerByButtonAndEscape()
    {
        MenuControl menu = StartMenu();
        int bought = 0, closed = 0;
        // Three popups are queued. Only the first is shown, and each press or Escape reveals the
        // next one in order.
        PopupManager.CreateBuyUpgradePopup(CurrencyType.Cash, 250, () => bought++);
        PopupManager.CreateNoNetPopup(() => closed++);
        PopupManager.CreateBuyUpgradePopup(CurrencyType.Premium, 5, () => bought++);
        List<Popup> popups = Popups().ToList();
        Assert.Equal("Buy this upgrade for 250 cash?", popups[0].bodyDisplay.text);
        Assert.True(popups[0].gameObject.activeSelf);
        Assert.False(popups[1].gameObject.activeSelf);

        // Button 0 of the buy popup closes it without buying. The destroyed popup then compares as
        // false.
        Press(popups[0], 0);
        Assert.Equal(0, bought);
        Assert.False(popups[0]);
        Assert.True(popups[1].gameObject.activeSelf);
        Assert.False(popups[2].gameObject.activeSelf);

        // Escape answers the no-net popup through its close callback. It neither leaves Main nor
        // opens the quit confirmation.
        Input.keysDown.Add(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.Equal(1, closed);
        Assert.Equal(PaneType.Main, menu.GetCurrentPaneType());
        Assert.True(popups[2].gameObject.activeSelf);

        // Button 1 of the premium popup buys, leaving no popups and no quit popup.
        Press(popups[2], 1);
        Assert.Equal(1, bought);
        Assert.False(PopupManager.HasActivePopups());
        Assert.False(menu.quitConfirmPopup.activeSelf);
        Clean();
    }

    [Fact]
    public void DraggingTheShowcaseRotatesTheCarAtTheSameSpeedOnAnyScreenWidth()
    {
        CarShowcase showcase = Make<CarShowcase>();
        float[] speeds = new float[2];
        for (int i = 0; i < 2; i++)
        {
            // The second pass doubles both screen width and drag distance: 100 px of 1024 and 200
            // px of 2048. Speeds equal to three decimals mean the speed follows the screen
            // fraction, not pixels.
            Screen.width = 1024 * (i + 1);
            CarShowcaseDragger dragger = Make<CarShowcaseDragger>();
            dragger.carShowcase = showcase;
            showcase.rotationSpeed = Vector2.zero;
            Input.mousePosition = new Vector3(500, 300);
            dragger.OnTouchDown();
            Input.mousePosition = new Vector3(500 - 100 * (i + 1), 300);
            dragger.OnTouchDrag();
            speeds[i] = showcase.rotationSpeed.x;
            EngineHost.RunFrames(5);
            dragger.OnTouchUp();
        }
        // The width is set back for later tests.
        Screen.width = 1280;
        Assert.True(speeds[0] < 0);
        Assert.Equal(speeds[0], speeds[1], 3);
        // A leftward drag gives negative speed. After five frames the yaw has wrapped below 360,
        // into 180 to 360.
        Assert.InRange(showcase.currentCameraPivot.localEulerAngles.y, 180f, 360f);
        UnityEngine.Object.DestroyImmediate(showcase.gameObject);
    }

    [Fact]
    public void VersusFromTheMapSignsInThroughFacebookAndPlayFabFindsOpponentsAndStartsARace()
    {
        // Hand wiring inside the setup callback, while the menu is inactive. The bet window's
        // parent is a Pane, which Wire only fills on MenuControl. The item prefabs are replaced by
        // registered prefabs carrying their components.
        MenuControl menu = StartMenu(null, m =>
        {
            BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(VersusPane).GetField("replayItemPrefab", own).SetValue(m.versusPane, Prefab<VersusReplayItem>("VersusReplayItem").gameObject);
            typeof(VersusStreakDisplay).GetField("rewardItemPrefab", own).SetValue(Field<VersusStreakDisplay>(m.versusPane, "streakDisplay"), Prefab<VersusRewardItem>("VersusRewardItem").gameObject);
            Field<HorizontalScrollList>(m.versusPane, "replayItemList").slots = new[] { Make<Transform>(m.versusPane.transform) };
            typeof(VersusBetWindow).GetField("parent", own).SetValue(Field<VersusBetWindow>(m.versusPane, "betChooseGroup"), m.versusPane);
            Field<Window>(m.versusPane, "fbWindow").SetActive(false);
            if (!Resources.Load("Prefabs/RaceLoaders/VersusRaceLoader")) Prefab<VersusRaceLoader>("Prefabs/RaceLoaders/VersusRaceLoader", 3);
        });
        MapPane map = OpenMap(menu);
        VersusPane pane = menu.versusPane;
        // The tier is refreshed after the boss group is loaded, so the versus item's state is
        // rebuilt before it is pressed.
        RaceManager.Instance.GetTierData(1).bossRaceGroup.LoadFromString("1");
        map.tiers[0].Refresh();
        Call(map.tiers[0].GetItem(MapItem.Type.Versus), "ButtonAction");
        Assert.Equal(PaneType.Versus, menu.GetCurrentPaneType());
        // Sign-in and replay search run over many frames. Up to 1200 frames are allowed until the
        // pane can hide and searching has stopped.
        Assert.True(EngineHost.RunUntil(() => pane.CanHide() && !VersusManager.Instance.searchingForReplays, 1200));
        Assert.True(PlayFabManager.Instance.IsLoggedIn);
        Assert.Equal(SocialMedia.instance.fbId, PlayFabManager.Instance.SavedFBId);
        VersusReplay opponent = VersusManager.Instance.foundReplays[0];
        // The found opponent must come from the first versus replay group in the game data.
        Assert.Contains(opponent, GameData.instance.versusReplayGroups[0].replays);
        Call(Field<List<VersusReplayItem>>(pane, "replayItems")[0], "PressedAction");
        VersusBetWindow bet = Field<VersusBetWindow>(pane, "betChooseGroup");
        // The bet window opens over several frames; accepting it sets a versus race with the
        // chosen replay.
        Assert.True(EngineHost.RunUntil(() => Field<bool>(bet, "isPlayerBetting"), 600));
        Call(bet, "AcceptBetAction");
        Assert.Same(opponent, ((VersusRaceData)Race.current.raceData).replay);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Game_Factory", 300));
        Clean();
    }

    /// <summary>
    /// MenuButton calls TapAction on its control by the name in methodToCall. The counter shows
    /// whether a touch became a tap.
    /// </summary>
    class TapTarget : MonoBehaviour
    {
        public int taps;
        void TapAction() { taps++; }
    }

    [Fact]
    public void ScrollListDragMovesTheListWithoutTappingItsItem()
    {
        TestGame.Start();
        EnsureAudio();
        EngineHost.Exceptions.Clear();
        // No menu is built here, so input suppression is cleared by hand.
        MenuControl.InputSuppressed = false;
        MenuControl.InputSuppressedByLoader = false;
        GameObject go = new GameObject("List");
        go.SetActive(false);
        HorizontalScrollList list = go.AddComponent<HorizontalScrollList>();
        list.slots = new[] { Make<Transform>(go.transform) };
        list.elementLength = 300;
        list.snapToElement = false;
        list.camScale = 1280;
        go.SetActive(true);
        TapTarget target = go.AddComponent<TapTarget>();
        MenuButton button = null;
        for (int i = 0; i < 4; i++)
        {
            button = Make<MenuButton>();
            button.roller = list;
            button.control = target;
            button.methodToCall = "TapAction";
            list.AddElement(button.transform);
        }
        // A range from -900 to 0, moved to its end. This leaves room to drag left.
        list.start = -900;
        list.end = 0;
        list.MoveToEnd();

        Input.mousePosition = new Vector3(900, 300);
        button.OnTouchDown();
        // Ten 50 px steps from 850 down to 400, a frame each. A drag this long moves the list and
        // must not end in a tap.
        for (int x = 850; x >= 400; x -= 50)
        {
            Input.mousePosition = new Vector3(x, 300);
            button.OnTouchDrag();
            EngineHost.RunFrame();
        }
        button.OnTouchUp();
        EngineHost.RunFrames(30);
        Assert.Equal(0, target.taps);
        Assert.True(list.transform.localPosition.x < -100f);

        // A press and release without movement calls TapAction once within two frames.
        button.OnTouchDown();
        button.OnTouchUp();
        EngineHost.RunFrames(2);
        Assert.Equal(1, target.taps);

        MenuSlider slider = Make<MenuSlider>();
        // The slider only needs to take a full progress for a frame without errors, which Clean
        // checks.
        slider.Progress = 1f;
        EngineHost.RunFrame();
        UnityEngine.Object.DestroyImmediate(go);
        Clean();
    }

    // The race scene that the race loader started by the menu loads, filled as its scene file would hold it.
    static RaceControl LoadedRaceScene()
    {
        bool loaded = false;
        // The listener is added before waiting and removed after, so later scene loads do not
        // touch the captured flag.
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> seen = (scene, mode) => loaded = scene.name == "Game_Factory";
        SceneManager.sceneLoaded += seen;
        Assert.True(EngineHost.RunUntil(() => loaded, 300));
        SceneManager.sceneLoaded -= seen;
        return RaceTests.OpenRaceScene();
    }

    static MenuControl ReturnToMenu()
    {
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 300));
        // The current tutorial step is passed on, since StartMenu writes the given step into the
        // tutorial save.
        return StartMenu(Race.current, null, TutorialManager.Instance.Step);
    }

    [Fact]
    public void TutorialRacesAreStartedByTheMenuFromTheNameWindowToTheRankingStep()
    {
        if (RaceLoader.instance) UnityEngine.Object.Destroy(RaceLoader.instance.gameObject); // left by the map test
        MenuControl menu = StartMenu(null, null, TutorialStep.ChooseName);
        RaceTests.MakePrefabs();
        Assert.True(menu.initialNameWindow.gameObject.activeSelf);
        Assert.Null(Race.current);
        // Skipping the name window moves the tutorial to the solo race, started at once without an
        // opponent.
        Call(menu.initialNameWindow, "SkipAction");
        Assert.Equal(TutorialStep.SoloRace, TutorialManager.Instance.Step);
        Assert.Equal(RaceVariant.Tutorial, Race.current.RaceVariant);
        Assert.Null(Race.current.opponent);
        RaceControl control = LoadedRaceScene();
        // The tutorial race has its pause button hidden.
        Assert.False(control.ui.pauseButton.activeSelf);
        RaceTests.Drive(control);
        Clean();

        // Back in the menu the first opponent race starts; lost once, it is tried again in the race scene.
        menu = ReturnToMenu();
        Clean();
        Assert.Equal(TutorialStep.InitialOpponentRace, TutorialManager.Instance.Step);
        Assert.Equal(RaceVariant.Tutorial, Race.current.RaceVariant);
        Assert.NotNull(Race.current.opponent);
        control = LoadedRaceScene();
        // Driving without shifting loses the first opponent race, which shows the tutorial restart
        // popup.
        RaceTests.Drive(control, shift: false);
        Assert.False(Race.current.HasPlayerWon());
        RaceTutorialElements hints = control.ui.GetComponentInChildren<RaceTutorialElements>(true);
        Assert.True(hints.tutorialRestartPopup.activeSelf);
        Call(control.ui, "TutorialRestartAction");
        control = LoadedRaceScene();
        hints = control.ui.GetComponentInChildren<RaceTutorialElements>(true);
        // The restarted race is driven until the nitro hint appears. Nitro is then used and the
        // race is won.
        RaceTests.Drive(control, () => hints.nitro.activeSelf);
        Call(control.ui, "NitroAction");
        RaceTests.Drive(control);
        Assert.True(Race.current.HasPlayerWon());
        Clean();

        // The win moves on to the ranking step; once its explanation is closed, the map offers the first zone race.
        menu = ReturnToMenu();
        Clean();
        Assert.Null(Race.current);
        Assert.Equal(TutorialStep.RankingRoom, TutorialManager.Instance.Step);
        // The ranking step explains itself in a popup. Its first button moves the tutorial on.
        Assert.Equal("tutorial_rankingroom", Popups()[0].bodyDisplay.localizationId);
        Press(Popups()[0], 0);
        Assert.Equal(TutorialStep.ZeroRacesAfterRanking, TutorialManager.Instance.Step);
        OpenMap(menu);
        Assert.Same(RaceManager.Instance.GetTierData(1).zoneRaceGroup.GetCurrentRace(), menu.mapPane.currentChosenRace);
        // After the tutorial, tier 1's boss race cannot be raced yet, while its zone race is the
        // map's choice.
        Assert.False(RaceManager.Instance.GetTierData(1).bossRaceGroup.CanRace());
        Clean();
    }
}
