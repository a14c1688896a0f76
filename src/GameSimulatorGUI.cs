/*
 * Debug screen that runs race simulations from on-screen buttons: it refreshes stats on one
 * simulator, times every car, and runs upgrade-map batches from TSV data. Awake runs Global.Init
 * and Start runs Global.LateInit, then creates a GameSimulator if none was assigned in the
 * inspector, so the buttons depend on both having run. The all-cars run times each car at stock
 * and at max upgrades, with two start styles over quarter and half distance, and gives every
 * timing its own GameSimulator through Sim.
 */
using System.Collections.Generic;
using MIVEFEN.GoogleDriveAccess;
using UnityEngine;

public class GameSimulatorGUI : MonoBehaviour
{
    public GameSimulator gameSimulator;
    public FInt test;

    public CarAIOptions aiOpts = new CarAIOptions();
    public int engineMultPercent = 100;
    public int targetTime = 10000;
    public int maxDeltaTime = 50;
    public int iterationLimit = -1;

    /// <summary>
    /// One row per car holding the eight completion times returned by
    /// GameSimulator.SimulateCompletionTime: both start styles, both distances, at stock and at max
    /// upgrades.
    /// </summary>
    class SimResult
    {
        public string carId;
        public int perfectStartQuarterTime;
        public int lateStartQuarterTime;
        public int perfectStartQuarterMaxUpgradesTime;
        public int lateStartQuarterMaxUpgradesTime;
        public int perfectStartHalfTime;
        public int lateStartHalfTime;
        public int perfectStartHalfMaxUpgradesTime;
        public int lateStartHalfMaxUpgradesTime;
    }

    void Awake()
    {
        Global.Init();
    }

    void Start()
    {
        Global.LateInit();
        if (gameSimulator == null) { gameSimulator = new GameSimulator(); }
    }


    /// <summary>
    /// Loads the "upgradeMap" TSV again on every call, so each press of an upgrade-map button reads
    /// it afresh.
    /// </summary>
    TSVData GetUpgradeMapData()
    {
        return TSVManager.Instance.LoadTSV("upgradeMap");
    }
    
    void OnGUI()
    {
        if (GUIGrid.Button(0,0,"SIM"))
        {
            // Works on the inspector-assigned or Start-created simulator, not on a fresh one.
            gameSimulator.ForceRefreshStats();
            var forces = gameSimulator.SimCar.inputFrames;
        }

        if (GUIGrid.Button(0,1,"SIM\nCars"))
        {
            SimulateAllCars();
        }

        if (GUIGrid.Button(0,2,"SIM\nUPG\nMAP"))
        {
            GameData.instance.SimulateFromData(GetUpgradeMapData() );
        }


        if (GUIGrid.Button(0, 3, "SIM\nUPG\nMAP SPECIFIC"))
        {
            // Restricts the upgrade-map run to the car id currently set on this simulator's
            // carParams.
            GameData.instance.SimulateFromDataForCar(GetUpgradeMapData(), gameSimulator.carParams.id);
        }

        
        if (GUIGrid.Button(12, 0, "SIM\nUPG"))
        {
        }

        RawManager.DrawDebugButtons(0, 7);

    }

    private void SimulateAllCars()
    {
        List<SimResult> results = new List<SimResult>();

        // opt1 is the perfect-start style and opt2 the max-RPM start, which the results store in
        // the "late start" fields.
        CarAIOptions opt1 = new CarAIOptions()
        {
            maxRPMStart = false,
            perfectStart = true
        };

        CarAIOptions opt2 = new CarAIOptions()
        {
            perfectStart = false,
            maxRPMStart = true
        };

        // Car ids are tried as the strings "1" through "76"; an id with no data, an empty model id
        // or the bare "Car_" model id is skipped.
        for (int i = 1; i <= 76; i++)
        {
            CarData cd = CarManager.Instance.GetCar(i.ToString());
            if (cd == null || string.IsNullOrEmpty(cd.modelId) || cd.modelId == "Car_") { continue; }
            // One CarParams serves both passes: the four stock timings must finish before
            // SetUpgrades(UpgradeVals.GetMax()) switches it to max upgrades.
            CarParams cp = new CarParams();
            cp.id = i.ToString();
            cp.SetUpgrades(new UpgradeVals());

            SimResult simResult = new SimResult();
            simResult.carId = cd.id;
            simResult.perfectStartQuarterTime = Sim(cp, RaceDistance.Quarter, opt1);
            simResult.lateStartQuarterTime = Sim(cp, RaceDistance.Quarter, opt2);
            simResult.perfectStartHalfTime = Sim(cp, RaceDistance.Half, opt1);
            simResult.lateStartHalfTime = Sim(cp, RaceDistance.Half, opt2);

            cp.SetUpgrades(UpgradeVals.GetMax());

            simResult.perfectStartQuarterMaxUpgradesTime = Sim(cp, RaceDistance.Quarter, opt1);
            simResult.lateStartQuarterMaxUpgradesTime = Sim(cp, RaceDistance.Quarter, opt2);
            simResult.perfectStartHalfMaxUpgradesTime = Sim(cp, RaceDistance.Half, opt1);
            simResult.lateStartHalfMaxUpgradesTime = Sim(cp, RaceDistance.Half, opt2);

            results.Add(simResult);
        }



        // Builds one tab-separated, newline-ended row per car: id, then quarter perfect/late,
        // quarter max-upgrade perfect/late, half perfect/late, half max-upgrade perfect/late.
        string log = string.Empty;
        foreach (var result in results)
        {
            log +=
                result.carId + "\t" +

                result.perfectStartQuarterTime + "\t" +
                result.lateStartQuarterTime + "\t" +

                result.perfectStartQuarterMaxUpgradesTime + "\t" +
                result.lateStartQuarterMaxUpgradesTime + "\t" +

                result.perfectStartHalfTime + "\t" +
                result.lateStartHalfTime + "\t" +

                result.perfectStartHalfMaxUpgradesTime + "\t" +
                result.lateStartHalfMaxUpgradesTime + "\n";

        }
        Debug.Log(log);
    }

    /// <summary>
    /// A new GameSimulator per call keeps timings from sharing simulator state; 100 is passed as
    /// the first argument of SimulateCompletionTime.
    /// </summary>
    int Sim(CarParams carParams, RaceDistance distance, CarAIOptions opts)
    {
        GameSimulator gs = new GameSimulator();
        gs.Setup(carParams, distance);
        return gs.SimulateCompletionTime(100, opts);
    }

}
