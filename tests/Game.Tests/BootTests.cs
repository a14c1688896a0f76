/*
 * Start-up and racing-model checks: one test boots the game in process, then builds and runs a
 * separate host program twice, first on an empty data folder and then on the folder the in-process
 * game saved to, and compares the summary line it prints. RunHost builds that host once per test
 * run, and Run starts any process with GAME_DATA_DIR pointing at the chosen folder. The other
 * tests drive the car simulation, the tier difficulty thresholds, race-rule popups and opponent
 * power scaling through the game's singletons after TestGame.Start.
 */
using System.Diagnostics;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BootTests
{
    /// <summary>
    /// Path of the built host.dll; null until the first RunHost call builds it, then reused by
    /// later calls.
    /// </summary>
    static string hostDll;

    static string RunHost(string dataDir)
    {
        if (hostDll == null)
        {
            // Walks up from the test output folder until it reaches a folder holding
            // host/host.csproj; that folder is the working directory for the build.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "host", "host.csproj"))) root = Path.GetDirectoryName(root);
            // A fresh GUID-named temp folder per run, so output from another run is never picked
            // up.
            string outDir = Path.Combine(Path.GetTempPath(), "boot-host-" + Guid.NewGuid().ToString("N"));
            // Run returns an empty first item only on exit code 0, so a broken build fails the
            // test with its log.
            Assert.Equal("", Run("dotnet", "build host -nologo -v q -o \"" + outDir + "\"", root, null).Item1);
            hostDll = Path.Combine(outDir, "host.dll");
        }
        // The host runs from its own folder with GAME_DATA_DIR set, so it reads and writes saves
        // in dataDir; a non-zero exit fails the test.
        var (error, output) = Run("dotnet", "\"" + hostDll + "\"", Path.GetDirectoryName(hostDll), dataDir);
        Assert.Equal("", error);
        return output;
    }

    static (string, string) Run(string file, string args, string dir, string dataDir)
    {
        var info = new ProcessStartInfo(file, args) { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        if (dataDir != null) info.Environment["GAME_DATA_DIR"] = dataDir;
        using (Process p = Process.Start(info))
        {
            // Stdout is drained in the background while stderr is read to the end, so a child that
            // fills one pipe cannot stall waiting for the other to be read.
            Task<string> stdout = p.StandardOutput.ReadToEndAsync();
            string stderr = p.StandardError.ReadToEnd();
            p.WaitForExit();
            // The first item is empty on success, otherwise the exit code, as in "1: ", followed
            // by stderr and stdout; the second item is stdout in every case.
            return (p.ExitCode == 0 ? "" : p.ExitCode + ": " + stderr + stdout.Result, stdout.Result);
        }
    }

    [Fact]
    public void StartLoadsDataAndProgressAndKeepsWhatTheGameSavedForTheNextStart()
    {
        TestGame.Start();
        Assert.NotEmpty(GameData.instance.cars);
        foreach (Type t in new[] { typeof(AppStateEventDispatcher), typeof(SaveManager), typeof(CarManager), typeof(RaceManager),
            typeof(StoreManager), typeof(EscapeButtonHandler), typeof(SocialMedia), typeof(TapjoyManager), typeof(MultiplayerController),
            typeof(FreeFuelTimer), typeof(TutorialManager), typeof(AchievementManager), typeof(PromotionManager), typeof(AudioListener),
            typeof(DailyRewardsManager), typeof(DailyTasksManager) })
        {
            // Each listed component must have a live instance after start-up; the type name labels
            // the failure.
            Assert.True(Object.FindObjectOfType(t) != null, t.Name);
        }

        StartingCurrencyData start = GameData.instance.startingCurrency;
        // A new GUID-named folder holds no save, so the host must start from the starting cash and
        // the first level, car and tier.
        string fresh = RunHost(Path.Combine(Path.GetTempPath(), "boot-fresh-" + Guid.NewGuid().ToString("N")));
        // Carriage returns are stripped so the line break also matches output written on Windows.
        Assert.Contains("scene: Menu\ncash: " + start.cashAmount + ", ", fresh.Replace("\r", ""));
        Assert.Contains(", level: 1, car: 1, tier: 1, races: 0", fresh);

        // Changes cash, premium and race progress, then forces a save so the second host run reads
        // them from disk.
        PlayerData.AddCurrency(CurrencyType.Cash, 1234);
        PlayerData.AddCurrency(CurrencyType.Premium, 7);
        RaceManager.Instance.RaceFinished(RaceManager.Instance.GetTierData(1).zoneRaceGroup.races[0], true);
        SaveManager.Instance.ForceSave();
        // Built from the live values after the save; the host must print the same line when it
        // loads the same folder.
        string expected = "cash: " + (int)PlayerData.Cash + ", premium: " + (int)PlayerData.PremiumCurrency + ", fuel: " + (int)PlayerData.Fuel +
            ", level: " + (int)PlayerData.Level + ", car: " + CarManager.Instance.CurrentPlayerCarId +
            ", tier: " + RaceManager.Instance.UnlockedTier + ", races: " + RaceManager.Instance.TotalRacesCompleted;
        // persistentDataPath is the folder this process saved to, so the host loads this test's
        // save.
        Assert.Contains(expected, RunHost(Application.persistentDataPath));
    }

    [Fact]
    public void AllCarsSimulationTimesEveryCarEightWaysAndLogsTheTable()
    {
        TestGame.Start();
        // The simulator gets one frame before the message is sent, and the exception count taken
        // after it lets the test spot any exception thrown by the simulation itself.
        var gui = new GameObject("GameSimulatorGUI").AddComponent<GameSimulatorGUI>();
        EngineHost.RunFrame();
        int exceptions = EngineHost.Exceptions.Count;
        // Debug.Log writes to Console.Out, so the table is captured by swapping the writer; the
        // finally block restores the console and destroys the component even when the simulation
        // throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            gui.gameObject.SendMessage("SimulateAllCars");
        }
        finally
        {
            Console.SetOut(console);
            Object.Destroy(gui.gameObject);
        }
        Assert.Equal(exceptions, EngineHost.Exceptions.Count);

        // Table rows are the lines holding a tab, with the car id in the first column.
        string[] rows = log.ToString().Split('\n').Where(l => l.Contains('\t')).ToArray();
        // Only cars with a real model id take part, and the rows must follow GameData's car order.
        string[] ids = GameData.instance.cars.Where(c => !string.IsNullOrEmpty(c.modelId) && c.modelId != "Car_").Select(c => c.id).ToArray();
        Assert.Equal(ids, rows.Select(r => r.Split('\t')[0]));
        foreach (string row in rows)
        {
            // After the id come eight times in milliseconds, each between 4 and 60 seconds.
            int[] t = row.Trim().Split('\t').Skip(1).Select(int.Parse).ToArray();
            Assert.Equal(8, t.Length);
            Assert.All(t, ms => Assert.InRange(ms, 4000, 60000));
            // quarter stock, quarter max, half stock, half max; each pair perfect start then max-RPM start
            for (int i = 0; i < 2; i++)
            {
                // For i = 0 this checks t[2] < t[0] (max beats stock over a quarter), t[6] < t[4]
                // (the same over a half) and t[4] > t[0] (a half takes longer than a quarter); i =
                // 1 repeats these for the max-RPM starts.
                Assert.True(t[2 + i] < t[i], row);
                Assert.True(t[6 + i] < t[4 + i], row);
                Assert.True(t[4 + i] > t[i], row);
            }
        }
    }

    [Fact]
    public void PlayersCarQuarterTimeRatesARaceByItsTiersThresholds()
    {
        TestGame.Start();
        CarParams car = new CarParams { id = "1" };
        car.SetUpgrades(new UpgradeVals());
        int time = car.GetSimTime();
        // Car "1" with no upgrades must time between 8000 and 30000 ms.
        Assert.InRange(time, 8000, 30000);
        car.SetUpgrades(UpgradeVals.GetMax());
        Assert.True(car.GetSimTime(true) < time);
        // From here on time holds the fully upgraded car's default simulation time.
        time = car.GetSimTime();

        DifficultyThresholdGroup t1 = GameData.instance.difficultyThresholds[0], t2 = GameData.instance.difficultyThresholds[1];
        RaceManager rm = RaceManager.Instance;
        // A gap of easyTime + 1 over the car's time is Easy while exactly easyTime is only
        // Challenging, so Easy needs the gap to exceed the threshold; the next two lines check the
        // challenging and hard boundaries the same way.
        Assert.Equal(RaceDifficulty.Easy, rm.CalcRelativeDifficultyByTime(1, time + (int)t1.easyTime + 1, time));
        Assert.Equal(RaceDifficulty.Challenging, rm.CalcRelativeDifficultyByTime(1, time + (int)t1.easyTime, time));
        Assert.Equal(RaceDifficulty.Difficult, rm.CalcRelativeDifficultyByTime(1, time + (int)t1.challengingTime, time));
        Assert.Equal(RaceDifficulty.Impossible, rm.CalcRelativeDifficultyByTime(1, time + (int)t1.hardTime, time));
        Assert.Equal(RaceDifficulty.Easy, rm.CalcRelativeDifficultyByTime(2, time + (int)t2.easyTime + 1, time));
        // Tier 2's easy threshold is tighter, so a gap of t2.easyTime + 1 is Easy in tier 2 but
        // still Challenging in tier 1.
        Assert.True(t2.easyTime < t1.easyTime);
        Assert.Equal(RaceDifficulty.Challenging, rm.CalcRelativeDifficultyByTime(1, time + (int)t2.easyTime + 1, time));
    }

    [Fact]
    public void CarThatBreaksARacesRulesGetsThePopupForWhatItLacks()
    {
        TestGame.Start();
        ModifiedRaceData race = RaceManager.Instance.GetTierData(1).modifiedGroup.races[0];
        CarParams maxed = new CarParams { id = "1" };
        maxed.SetUpgrades(UpgradeVals.GetMax());
        // A fully upgraded car "1" rates above the race's maxRating, so the race refuses it.
        Assert.False(race.IsCarValid(maxed));
        PopupManager.ClearAll();
        // Without this registration the Resources stub returns null for any GameObject path.
        Resources.Register("Sprites/Map/Prefabs/agent_big", new GameObject("agent_big")); // art, not written here
        // The resolver opens a character popup that names both ratings and offers three buttons.
        new RaceRequirementResolver().ResolveRequirements(race, maxed, CarManager.Instance.GetCar("1"));
        Popup popup = GameObject.Find("BigCharacterPopup").GetComponent<Popup>();
        Assert.Contains(race.maxRating.ToString(), popup.bodyDisplay.text);
        Assert.Contains(maxed.Rating.ToString(), popup.bodyDisplay.text);
        Assert.Equal(3, popup.GetComponentsInChildren<PopupButton>().Length);

        // Car "3" with no upgrades breaks the race in another way and gets the plain popup keyed
        // popup_car_invalid_owned.
        CarParams tier2 = new CarParams { id = "3" };
        tier2.SetUpgrades(new UpgradeVals());
        PopupManager.ClearAll();
        EngineHost.RunFrame(); // popups are destroyed at the end of the frame
        new RaceRequirementResolver().ResolveRequirements(race, tier2, CarManager.Instance.GetCar("3"));
        Assert.Equal("popup_car_invalid_owned", GameObject.Find("Popup").GetComponent<Popup>().bodyDisplay.localizationId);
        PopupManager.ClearAll();
    }

    [Fact]
    public void OpponentRatedAboveItsCarGetsMorePowerAndRacesFaster()
    {
        TestGame.Start();
        var opponent = new Opponent { carParams = new CarParams { id = "1" } };
        opponent.carParams.SetUpgrades(new UpgradeVals());
        int carRating = opponent.carParams.Rating;
        // A rating 30 above the car's gives 105 to 106 percent power, and 30 below gives 93 to 94
        // percent.
        opponent.rating = carRating + 30;
        Assert.InRange(opponent.GetPowerMultiplierPercent(), 105, 106);
        opponent.rating = carRating - 30;
        Assert.InRange(opponent.GetPowerMultiplierPercent(), 93, 94);

        // The same car simulated with a rating 30 above its own must finish the quarter faster
        // than at its own rating.
        var sim = new GameSimulator();
        sim.Setup(opponent.carParams, RaceDistance.Quarter, carRating + 30);
        int stronger = sim.SimulateCompletionTime(100, null);
        sim.Setup(opponent.carParams, RaceDistance.Quarter, carRating);
        Assert.True(stronger < sim.SimulateCompletionTime(100, null));
    }
}
