/*
 * Integration tests that run the game's online features against a local HTTP server. LocalServer
 * binds a free loopback port, points GAME_REMOTE_HOST at it, and answers each request from a route
 * table keyed by path, logging every path it is asked for. Every test calls Boot first, which
 * starts the server once, starts the game, marks the network reachable and clears recorded engine
 * exceptions. Helpers sign in through PlayFabManager, record an AI quarter-mile replay, step the
 * engine until a condition holds, and turn leaderboard callbacks into return values. PlayerPrefs,
 * singletons and routes persist between tests, so tests delete or reset the keys they rely on.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using MIVEFEN.GoogleDriveAccess;
using MIVEFEN.PlayFabPhotonPlugin;
using PlayFab;
using UnityEngine;
using Xunit;

// The game's remote addresses, served on this machine: GAME_REMOTE_HOST points every web request here.
public static class LocalServer
{
    /// <summary>
    /// Keyed by AbsolutePath, so the query string plays no part in matching. A route that returns
    /// null makes the request answer 404. The lock on this dictionary also guards Requests.
    /// </summary>
    public static readonly Dictionary<string, Func<HttpListenerRequest, string>> Routes = new Dictionary<string, Func<HttpListenerRequest, string>>();
    /// <summary>
    /// Holds PathAndQuery of every request in arrival order, matched or not, so tests can assert on
    /// query parameters such as the avatar size.
    /// </summary>
    public static readonly List<string> Requests = new List<string>();
    static HttpListener listener;

    public static void Start()
    {
        // Later Boot calls reuse the first listener and port, so routes registered by earlier
        // tests stay in place.
        if (listener != null) return;
        // Binding port 0 lets the OS choose a free port; the probe is stopped so that HttpListener
        // can bind the same port on 127.0.0.1.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Set only after the listener is running and before TestGame.Start in Boot, so game code
        // reading this variable gets a live address. The value has no trailing slash.
        Environment.SetEnvironmentVariable("GAME_REMOTE_HOST", "http://127.0.0.1:" + port);
        // Requests are served one at a time on a thread-pool thread, and each route runs on that
        // thread while it holds the Routes lock.
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c = await listener.GetContextAsync();
                Func<HttpListenerRequest, string> route;
                string body = null;
                lock (Routes)
                {
                    Requests.Add(c.Request.Url.PathAndQuery);
                    // Logging and lookup happen under one lock, so a concurrent Serve either fully
                    // precedes or follows this request.
                    if (Routes.TryGetValue(c.Request.Url.AbsolutePath, out route)) body = route(c.Request);
                }
                // A missing route and a route returning null both give 404 with a plain "not
                // found" body; the killswitch test uses this to make a download fail.
                c.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        });
    }

    /// <summary>
    /// Replaces any existing route for the path. Passing null registers a route that answers 404.
    /// </summary>
    public static void Serve(string path, string body) { lock (Routes) Routes[path] = r => body; }
}

public class OnlineTests
{
    /// <summary>
    /// Tier for the leaderboard test; the archive request is expected to carry the stat name
    /// VersusPointsTier1.
    /// </summary>
    const int Tier = 1;

    /// <summary>
    /// The server starts before the game so GAME_REMOTE_HOST is set first. Offline and reachability
    /// are reset because other tests change them, and exceptions are cleared so each test's final
    /// Assert.Empty sees only its own.
    /// </summary>
    static void Boot()
    {
        LocalServer.Start();
        TestGame.Start();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        PlayFabStandIn.Offline = false;
        EngineHost.Exceptions.Clear();
    }

    static void Wait(Func<bool> done)
    {
        // Steps the engine until done returns true, failing with "timed out" if RunUntil gives up
        // first.
        Assert.True(EngineHost.RunUntil(done, 1200), "timed out");
    }

    // A restart of the app loses the session kept in memory; the saved custom id stays.
    static void Restart()
    {
        // Invokes the parameterless, non-public static LogOut by reflection; renaming it or adding
        // parameters makes this call throw.
        typeof(PlayFabAuthentication).GetMethod("LogOut", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    static string SignIn(bool newAccount)
    {
        Restart();
        // Without a saved PF_CustomID the next login creates a new account; keeping it signs back
        // into the same one.
        if (newAccount) PlayerPrefs.DeleteKey("PF_CustomID");
        PlayFabManager.Instance.Login();
        // Login is asynchronous, so the engine is stepped until the attempt ends before checking
        // the outcome.
        Wait(() => !PlayFabManager.Instance.IsLoggingIn);
        Assert.True(PlayFabManager.Instance.IsLoggedIn);
        return PlayFabAuthentication.PlayFabId;
    }

    static SimCarReplay RecordReplay(string carId, string name)
    {
        // A stock car: seven zeroed upgrade values.
        CarParams car = CarParams.FromDescriptor(new CarDescriptor { id = carId, upgrades = new UpgradeVals(new int[7]) });
        SimRace race = new SimRace();
        race.SetupCars(new[] { car.GetEngineParams() });
        race.cars[0].SetupForAI(new CarAIOptions { perfectStart = false });
        race.SetTargetDistanceInCentimeters(GameUtils.QuarterMileInCentimeters);
        race.StartRace();
        while (race.phase != SimRace.Phase.Finished) race.Tick();
        return new SimCarReplay { version = 1, carDescriptor = car.GetDescriptor(), raceDistance = RaceDistance.Quarter,
            time = race.GetFinishTime(0), inputs = race.cars[0].inputFrames.ToArray(), playerName = name, rating = car.Rating };
    }

    static List<VersusLeaderboardPlayer> Board(Action<Action<bool, List<VersusLeaderboardPlayer>>> ask)
    {
        List<VersusLeaderboardPlayer> rows = null;
        bool done = false;
        // The callback asserts ok, stores the rows and sets done so Wait can stop.
        ask((ok, players) => { Assert.True(ok); rows = players; done = true; });
        Wait(() => done);
        return rows;
    }

    [Fact]
    public void SignInCreatesTheAccountOnceAndReusesTheSavedIdWhileAFailedSignInIsReported()
    {
        Boot();
        // First new account; its custom id is saved to PlayerPrefs.
        string first = SignIn(true);
        string customId = PlayerPrefs.GetString("PF_CustomID");
        Assert.False(string.IsNullOrEmpty(customId));
        // Reusing the saved id returns the same PlayFabId and leaves the id unchanged.
        Assert.Equal(first, SignIn(false));
        Assert.Equal(customId, PlayerPrefs.GetString("PF_CustomID"));
        // Deleting the id again creates a distinct account.
        Assert.NotEqual(first, SignIn(true));

        Restart();
        // With PlayFabStandIn offline the login attempt must finish without signing in; the flag
        // is restored afterwards.
        PlayFabStandIn.Offline = true;
        PlayFabManager.Instance.Login();
        Wait(() => !PlayFabManager.Instance.IsLoggingIn);
        Assert.False(PlayFabManager.Instance.IsLoggedIn);
        PlayFabStandIn.Offline = false;
    }

    [Fact]
    public void VersusFindsReplaysNearTheRatingRacesOneAndSettlesPointsReplayAndStreak()
    {
        Boot();
        PlayerCar car = CarManager.Instance.CurrentPlayerCar;
        VersusManager vm = VersusManager.Instance;
        vm.SetCarId(car.Data.tier, car.carId);
        int tier = car.Data.tier;
        // Recorded before any sign-in so the player's own replay is ready to upload later.
        SimCarReplay mine = RecordReplay(car.carId, "me");

        string opponent = SignIn(true);
        vm.SaveLocalPlayerReplay(RecordReplay(car.carId, "rival"));
        // The upload is complete once the pending gameDataToSend data no longer contains the
        // opponent's id.
        Wait(() => PlayerPrefs.GetString("gameDataToSend").IndexOf(opponent) < 0);
        string player = SignIn(true);
        vm.SaveLocalPlayerReplay(mine);
        Wait(() => PlayerPrefs.GetString("gameDataToSend").IndexOf(player) < 0);

        bool found = false;
        vm.SearchForReplays(tier, () => found = true);
        Wait(() => found);
        VersusReplay online = vm.foundReplays.Find(r => r.playfabId == opponent);
        Assert.NotNull(online);
        // The search is expected to return at least five replays even though only one other
        // account uploaded.
        Assert.True(vm.foundReplays.Count >= 5, "topped up with the game's own replays: " + vm.foundReplays.Count);

        VersusBetData bet = vm.GetBetData(tier);
        int stake = bet.betRange.min;
        VersusRaceData raceData = vm.GenerateRaceData(tier, online, stake);
        Assert.True(raceData.opponent.useReplay);
        SimRace race = new SimRace();
        // Car 0 is the player under AI; car 1 follows the opponent's recorded input frames.
        race.SetupCars(new[] { vm.GetCarParams(tier).GetEngineParams(), raceData.opponent.carParams.GetEngineParams() });
        race.SetAllAI();
        race.cars[1].SetReplayMode(new List<CarInputFrame>(raceData.opponent.replayInputFrames));
        race.SetTargetDistanceInCentimeters(GameUtils.QuarterMileInCentimeters);
        race.StartRace();
        while (race.phase != SimRace.Phase.Finished) race.Tick();
        // Exact equality requires replaying the inputs to reproduce the uploaded finish time.
        Assert.Equal(online.replay.time, race.GetFinishTime(1));

        int points = vm.GetVersusPoints(tier);
        int streak = vm.GetStreakStep(tier);
        // The points change is made while unreachable so it is queued in scoreDataToSend;
        // restoring reachability lets the queue flush, which the wait detects by the "score" key
        // disappearing.
        vm.RaceFinished(raceData, true);
        Application.internetReachability = NetworkReachability.NotReachable;
        vm.ChangeVersusPoints(tier, raceData.winReward.VersusCurrency - stake + 20);
        Assert.Contains(player, PlayerPrefs.GetString("scoreDataToSend"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Wait(() => PlayerPrefs.GetString("scoreDataToSend").IndexOf("\"score\"") < 0);
        // The total rises only by the delta passed in: for example a reward of 50 and a stake of
        // 10 add 50 - 10 + 20 = 60.
        Assert.Equal(points + raceData.winReward.VersusCurrency - stake + 20, vm.GetVersusPoints(tier));
        VersusLeaderboardPlayer me = Board(cb => vm.GetResettableLeaderboardPlayers(tier, true, cb)).Find(p => p.isLocal);
        // A fresh account's weekly points equal that single delta.
        Assert.Equal(raceData.winReward.VersusCurrency - stake + 20, me.points);
        Assert.Equal(streak, vm.GetPendingStreak(tier));
        Assert.Equal(vm.GetStreakData(tier).rewards[streak], raceData.streakReward.Cash);
        // The opponent's replay, once raced, is disabled.
        Assert.Contains(online, vm.disabledReplays);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LeaderboardShowsThisWeekGlobalAndLastWeekFromTheArchive()
    {
        Boot();
        VersusManager vm = VersusManager.Instance;
        string rival = SignIn(true);
        DateTime now = DateTime.UtcNow;
        // Scores are dated a week back: the rival gets 70 and the player 30, then the player adds
        // 5 at the current time.
        PlayFabStandIn.UtcNow = () => now.AddDays(-7);
        vm.ChangeVersusPoints(Tier, 70);
        string player = SignIn(true);
        vm.ChangeVersusPoints(Tier, 30);
        Wait(() => PlayerPrefs.GetString("scoreDataToSend").IndexOf("\"score\"") < 0);
        PlayFabStandIn.UtcNow = () => now;
        vm.ChangeVersusPoints(Tier, 5);
        Wait(() => PlayerPrefs.GetString("scoreDataToSend").IndexOf("\"score\"") < 0);

        // This week holds only the 5; the global board sums 30 + 5 = 35.
        Assert.Equal(5, Board(cb => vm.GetResettableLeaderboardPlayers(Tier, true, cb)).Find(p => p.isLocal).points);
        Assert.Equal(35, Board(cb => vm.GetGlobalLeaderboardPlayers(Tier, cb)).Find(p => p.isLocal).points);

        string form = null;
        lock (LocalServer.Routes)
        {
            // Captures the form posted to /PlayFab.php and answers with an archive entry for
            // iteration 7.
            LocalServer.Routes["/PlayFab.php"] = r =>
            {
                form = new StreamReader(r.InputStream).ReadToEnd();
                return "{\"resultType\":0,\"data\":\"{\\\"urls\\\":[{\\\"iteration\\\":7,\\\"url\\\":\\\"https://archive.example/lb.csv\\\"}]}\"}";
            };
        }
        // The archive file holds one JSON object per line, separated by CRLF, with PlayerId and
        // Value.
        LocalServer.Serve("/lb.csv", "{\"PlayerId\":\"" + rival + "\",\"Value\":70}\r\n{\"PlayerId\":\"" + player + "\",\"Value\":30}\r\n");
        List<VersusLeaderboardPlayer> last = Board(cb => vm.GetResettableLeaderboardPlayers(Tier, false, cb));
        Assert.Contains("type=0", form);
        Assert.Contains("arg1=VersusPointsTier1", form);
        Assert.Equal(new[] { rival, player }, last.ConvertAll(p => p.id));
        Assert.Equal(new[] { 70, 30 }, last.ConvertAll(p => p.points));
        Assert.True(last[1].isLocal);
        // Rows keep file order, and pos is zero-based: the rival is at 0 and the player at 1.
        Assert.Equal(1, last[1].pos);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RemoteSwitchesAndAvatarsComeFromTheirConfiguredAddresses()
    {
        Boot();
        LocalServer.Serve("/killswitch/versus.json", "{\"versus_enabled\": false}");
        LocalServer.Serve("/killswitch/xmas.json", "{\"xmas_enabled\": true}");
        LocalServer.Serve("/4242/picture", "png");
        // Clearing the saved versus switch keeps an earlier run's value from standing in for the
        // download.
        PlayerPrefs.DeleteKey(VersusKillswitchFetcher.PrefsKey);
        GameObject go = new GameObject("switches");
        VersusKillswitchFetcher versus = go.AddComponent<VersusKillswitchFetcher>();
        XmasKillswitchFetcher xmas = go.AddComponent<XmasKillswitchFetcher>();
        Assert.True(versus.CanDownload());
        versus.DownloadKillswitch();
        xmas.DownloadKillswitch();
        Wait(() => versus.IsReady && xmas.IsReady);
        Assert.False(versus.versusEnabled);
        Assert.True(xmas.xmasEnabled);

        // The xmas file now answers 404, yet a new fetcher still becomes ready with xmas enabled.
        LocalServer.Serve("/killswitch/xmas.json", null);
        XmasKillswitchFetcher saved = go.AddComponent<XmasKillswitchFetcher>();
        saved.DownloadKillswitch();
        Wait(() => saved.IsReady);
        Assert.True(saved.xmasEnabled);

        VersusAvatarFetcher avatar = go.AddComponent<VersusAvatarFetcher>();
        avatar.FetchAvatar("4242");
        Wait(() => avatar.avatarTexture != null);
        // The avatar is requested by id with a fixed 100 by 100 size in the query.
        Assert.Contains("/4242/picture?width=100&height=100", LocalServer.Requests);
        // An empty id clears the texture at once, without waiting.
        avatar.FetchAvatar("");
        Assert.Null(avatar.avatarTexture);
        avatar.FetchAvatar("4242");
        Wait(() => avatar.avatarTexture != null);
        UnityEngine.Object.Destroy(go);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TwitterFollowPaysOnceAndKeyAndGiftCountsAreKept()
    {
        Boot();
        SocialMedia social = SocialMedia.instance;
        // The Facebook reward is expected to be marked as received already after startup.
        Assert.True(PlayerData.ReceivedRewardForFacebook);
        PlayerPrefs.DeleteKey("TWFollowed");
        // Spending all fuel sets the count to zero, so 10 afterwards shows that two follows paid
        // once.
        PlayerData.TrySpendingFuel(PlayerData.Fuel, false);
        social.FollowOnTwitter();
        social.FollowOnTwitter();
        Assert.Equal(10, (int)PlayerData.Fuel);

        // The fuel count kept in FUEL_CNT drops from 2 to 1 after one use, both in prefs and as
        // reported by SocialMedia.
        PlayerPrefs.SetInt("FUEL_CNT", 2);
        SocialMediaRewardChecker.instance.StartCheck();
        social.UseFuel(true);
        Assert.Equal(1, PlayerPrefs.GetInt("FUEL_CNT"));
        Assert.Equal(1, social.GetFuelCountInt());
    }

    [Fact]
    public void OfferwallCurrencyAndTheRatingPromptOnItsConditions()
    {
        Boot();
        int premium = PlayerData.PremiumCurrency;
        // Currency reported by the offerwall under the name Gems is added to premium currency.
        TapjoyUnity.Tapjoy.ReportEarnedCurrency("Gems", 25);
        Assert.Equal(premium + 25, (int)PlayerData.PremiumCurrency);

        // The served config needs a game counter of 3 and sets zero for the other conditions.
        LocalServer.Serve("/apprater/config.json", "{\"apprater_config_id\":\"remote\",\"apprater_enabled\":\"true\",\"apprater_trigger\":\"show_apprater_1\","
            + "\"apprater_config_url\":\"x\",\"apprater_link\":\"https://store.example/app\",\"apprater_cond_gamesession\":\"0\","
            + "\"apprater_cond_game_counter\":\"3\",\"apprater_cond_minimum_game_balance\":\"0\",\"apprater_cond_minimum_win_in_row\":\"0\"}");
        PlayerPrefs.SetInt("Rater", 0);
        GameObject menu = new GameObject("menu");
        // Both objects start inactive; a successful Show is detected by the rater window becoming
        // active.
        menu.SetActive(false);
        MenuControl.instance = menu.AddComponent<MenuControl>();
        GameObject window = new GameObject("rater");
        window.SetActive(false);
        MenuControl.instance.raterWindow = window.AddComponent<RaterWindow>();
        try
        {
            Rater.Instance.Init();
            Wait(() => MIVEFEN.Rater.Controller.AppRaterController.ConfigReceived.HasValue);
            GameSessionInfo.totalGameCount = 2;
            // Two games are below the required three, so the prompt is refused.
            Assert.False(Rater.Instance.Show("show_apprater_1"));
            GameSessionInfo.totalGameCount = 3;
            // Only the configured trigger may show the prompt.
            Assert.False(Rater.Instance.CanShow("show_apprater_2"));
            Assert.True(Rater.Instance.Show("show_apprater_1"));
            Assert.True(window.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            // MenuControl.instance is static, so it is reset even when an assertion fails.
            MenuControl.instance = null;
            UnityEngine.Object.Destroy(menu);
            UnityEngine.Object.Destroy(window);
        }
    }

    [Fact]
    public void SheetDownloadWritesItsTsvFile()
    {
        Boot();
        LocalServer.Serve("/spreadsheets/d/upgrade-map/export", "carId\tupgrades\n1\t1200000\n");
        AutoDownloader downloader = new AutoDownloader();
        // An unknown name is queued first, yet the first finished entry must be the sheet's
        // success.
        downloader.QueueFile("unknown");
        downloader.QueueFile("upgradeMap");
        downloader.Resume();
        // The downloader is stepped by hand at 1/60 s for each engine step inside Wait.
        Wait(() => { downloader.Update(1 / 60f); return downloader.finishedFiles.Count > 0; });
        Assert.Equal("Success", downloader.finishedFiles[0].result);
        TSVData data = TSVManager.Instance.LoadTSV("upgradeMap");
        string upgrades;
        Assert.True(data.Rows[0].TryGetValue("upgrades", out upgrades));
        // The header row names the columns, and the value is kept as the string "1200000".
        Assert.Equal("1200000", upgrades);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ConnectionLossAndReturnReachTheGameAndItsOfflineBranches()
    {
        Boot();
        List<bool> states = new List<bool>();
        Action<bool> record = states.Add;
        Connectivity.networkStateChange += record;
        try
        {
            GameObject receiver = GameObject.Find("NetworkStateReceiver");
            // A "0" message to the receiver object raises networkStateChange with false; "1" later
            // raises true.
            receiver.SendMessage("NetworkStateChange", "0");
            // Reachability is set separately, because IsInternetConnected is expected to read it.
            Application.internetReachability = NetworkReachability.NotReachable;
            Assert.False(Connectivity.IsInternetConnected());
            PlayerPrefs.DeleteKey("TWFollowed");
            int fuel = PlayerData.Fuel;
            // Following while offline pays no fuel.
            SocialMedia.instance.FollowOnTwitter();
            Assert.Equal(fuel, (int)PlayerData.Fuel);
            receiver.SendMessage("NetworkStateChange", "1");
            Assert.Equal(new[] { false, true }, states);
        }
        finally
        {
            Connectivity.networkStateChange -= record;
            // Reachability is restored even on failure, since later tests assume a connection.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
