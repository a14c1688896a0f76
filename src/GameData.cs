/*
 * Holds the parsed game content as one static instance, plus a balancing helper that simulates
 * race times from a tab-separated upgrade table. Init loads the text asset and passes it to
 * FromXml, which builds an XmlSerializer once and reuses it for every later call. Each parsed
 * object gets a new MockReplaysHolder, since that field is not part of the XML. Lookups through
 * instance need Init to have run first.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Data.Utils;
using MIVEFEN.GoogleDriveAccess;
using UnityEngine;

// All of the game's content, read by Init from the XML text asset "GameData".
[Serializable]
[XmlRoot("gameData")]
public class GameData
{
    private const string ResourcePath = "GameData";

    public static GameData instance;
    /// <summary>
    /// Built on the first FromXml call, with the type-name override, and reused afterwards.
    /// </summary>
    static XmlSerializer serializer;

    public StartingCurrencyData startingCurrency = new StartingCurrencyData();
    [XmlArrayItem("level")]
    public PlayerLevelData[] levels = new PlayerLevelData[0];
    [XmlArrayItem("color")]
    public CarColorPreset[] carColors = new CarColorPreset[0];
    [XmlArrayItem("color")]
    public Color[] decalColors = new Color[0];
    public DecalData[] decals = new DecalData[0];
    public CarData[] cars = new CarData[0];
    [XmlArrayItem("tier")]
    public RaceTier[] raceTiers = new RaceTier[0];
    [XmlArrayItem("threshold")]
    public DifficultyThresholdGroup[] difficultyThresholds = new DifficultyThresholdGroup[0];
    [XmlArrayItem("offset")]
    public float[] shiftOffsets = new float[0];
    public bool revPowerCompressionEnabled;
    public RevPowerCompression revPowerCompression = new RevPowerCompression();
    public MechanicData mechanic = new MechanicData();
    public TutorialData tutorialData = new TutorialData();
    public ShopData shopData = new ShopData();
    [XmlArrayItem("set")]
    public DailyRewardSet[] dailyRewardSets = new DailyRewardSet[0];
    [XmlArrayItem("task")]
    public DailyTaskData[] dailyTasks = new DailyTaskData[0];
    public OpponentNames opponentNames = new OpponentNames();
    [XmlArrayItem("hint")]
    public string[] enabledHints = new string[0];
    public int facebookLoginReward;
    public string creditsJoined = string.Empty;
    public bool xmasEnabled;

    [XmlArrayItem("condition")]
    public VersusSearchData[] versusSearchConditions = new VersusSearchData[0];
    [XmlArrayItem("condition")]
    public VersusBetData[] versusBetConditions = new VersusBetData[0];
    [XmlArrayItem("group")]
    public VersusReplayGroup[] versusReplayGroups = new VersusReplayGroup[0];
    [XmlArrayItem("leaderboard")]
    public VersusLeaderboardData[] versusLeaderboards = new VersusLeaderboardData[0];
    [XmlArrayItem("streak")]
    public VersusStreakData[] versusStreaks = new VersusStreakData[0];
    [XmlArrayItem("requirement")]
    public VersusVisibilityData[] versusRequirements = new VersusVisibilityData[0];
    [XmlArrayItem("reward")]
    public VersusRaceRewardData[] versusRaceRewards = new VersusRaceRewardData[0];

    // Debug replays for the offline versus search; not part of the shipped data.
    [XmlIgnore]
    public MockReplaysHolder mockReplayHolder;

    public static void Init()
    {
        // Resources.Load returns null when no TextAsset of that name exists, and the next line
        // then throws.
        TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
        // Replaces any earlier instance; references already taken to the old one keep pointing at
        // it.
        instance = FromXml(asset.text);
    }

    public static GameData FromXml(string xml)
    {
        if (serializer == null)
        {
            // DailyTaskData.Reward and the Reward struct share a type name, which XML types may not.
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(DailyTaskData.Reward), new XmlAttributes { XmlType = new XmlTypeAttribute("taskReward") });
            serializer = new XmlSerializer(typeof(GameData), overrides);
        }
        GameData data;
        using (StringReader reader = new StringReader(xml))
        {
            // Malformed XML makes Deserialize throw InvalidOperationException, so Init never
            // assigns instance in that case.
            data = (GameData)serializer.Deserialize(reader);
        }
        // The ignored field is otherwise null after deserialization, so it is filled here for each
        // parsed object.
        data.mockReplayHolder = new MockReplaysHolder();
        return data;
    }

    // Levels past the end of the table repeat its last row.
    public PlayerLevelData GetLevelData(int level)
    {
        // E.g. with 30 rows, level 1 reads index 0, level 45 reads the last row and level 0 or
        // below reads the first.
        return levels[Mathf.Clamp(level - 1, 0, levels.Length - 1)];
    }

    // Times each row of an upgrade map ("carId", "upgrades" as 7 digits engine..gearbox) over both
    // distances; returns and logs the table.
    public string SimulateFromData(TSVData data)
    {
        // A null carId keeps every row.
        return SimulateFromDataForCar(data, null);
    }

    public string SimulateFromDataForCar(TSVData data, string carId)
    {
        StringBuilder builder = new StringBuilder("carId\tupgrades\trating\tquarter\thalf");
        foreach (TSVData.Row row in data.Rows)
        {
            string id;
            string upgrades;
            // Rows without a carId value are skipped, as are other cars' rows when a filter is
            // given.
            if (!row.TryGetValue("carId", out id) || (carId != null && id != carId))
            {
                continue;
            }
            row.TryGetValue("upgrades", out upgrades);
            // A short or missing upgrade string is padded on the right with '0' to at least seven
            // characters, e.g. "123" becomes "1230000"; longer strings are kept as they are.
            int[] ups = (upgrades ?? string.Empty).PadRight(7, '0').ToIntArray();
            CarParams carParams = new CarParams { id = id };
            carParams.SetUpgrades(new UpgradeVals(ups));
            // Each output line holds the id, the short form of the applied upgrade levels, the
            // rating, then the quarter and half simulated times.
            builder.Append('\n').Append(id).Append('\t').Append(carParams.upgradeLevels.ToShortString())
                .Append('\t').Append(carParams.Rating)
                .Append('\t').Append(SimulateTime(carParams, RaceDistance.Quarter))
                .Append('\t').Append(SimulateTime(carParams, RaceDistance.Half));
        }
        string result = builder.ToString();
        // The whole table is logged once and also returned.
        Debug.Log(result);
        return result;
    }

    /// <summary>
    /// A new GameSimulator is set up for each call, so the quarter and half runs use separate
    /// simulators.
    /// </summary>
    static int SimulateTime(CarParams carParams, RaceDistance distance)
    {
        GameSimulator simulator = new GameSimulator();
        simulator.Setup(carParams.Clone(), distance);
        return simulator.SimulateCompletionTime(100, null);
    }
}
