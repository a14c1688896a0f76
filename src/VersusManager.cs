/*
 * Tracks the player's per-tier versus progress (chosen car, points and daily win streak) and
 * supplies opponent replays and race setups for versus races. Init copies the tuning tables from
 * GameData and spawns the replay requester and the avatar helpers. It then loads the saved state
 * and runs the daily reset check. Progress lives in tierProgresses and is written back as one JSON
 * blob after most changes. Replay searches fill foundReplays, and won races add entries to
 * disabledReplays. A win also queues a streak step that MarkPendingStreakAsShown later commits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.LitJson;
using UnityEngine;

public class VersusManager : MonoSingleton<VersusManager>
{
    #region TypeDefs

    [Serializable]
    public class VersusSave
    {
        public DateTime streakEndDate;
        public List<TierProgress> progresses;
    }

    [Serializable]
    public class TierProgress
    {
        public int tier;
        public string carId;
        public int streakStep;
        public int versusPoints;
        /// <summary>
        /// Index of a won streak step waiting to be shown; -1 means nothing is pending, and
        /// HasPendingStreak tests exactly that value.
        /// </summary>
        public int streakToRedeem = -1;
    }

    #endregion


    #region Private Members

    private const string PrefsKey = "Versus";
    /// <summary>
    /// Floor on the size of a replay pool: the search tops up from content replays until nearby
    /// plus content reaches this count.
    /// </summary>
    private const int MinReplayCount = 5;

    private List<VersusReplay> debugReplays;


    private List<TierProgress> tierProgresses = new List<TierProgress>();

    private VersusSearchData[] searchConditions;
    private VersusBetData[] betConditions;
    private VersusReplayGroup[] fallbackReplayGroups;
    private VersusLeaderboardData[] leaderboards;
    private VersusStreakData[] streaks;
    private VersusVisibilityData[] visibilityRequirements;
    private VersusRaceRewardData[] raceRewards;

    #endregion


    #region Public Members

    /// <summary>
    /// Replays from the latest search; ReplaysReceived replaces the list rather than appending to
    /// it.
    /// </summary>
    public List<VersusReplay> foundReplays = new List<VersusReplay>();
    /// <summary>
    /// Replays already beaten in this pool; HasReplays compares its count against foundReplays.
    /// </summary>
    public List<VersusReplay> disabledReplays = new List<VersusReplay>();
    public bool searchingForReplays;
    public string localPlayerId = "Local_Player";

    private VersusReplayRequester replayRequester;

    //Making this enabled by default because when versus mode will be disabled we don't want the manager to crash at start.
    public bool modeEnabled = true;

    /// <summary>
    /// Seconds left until the daily streak deadline, negative once it has passed; the setter stores
    /// an absolute end time measured from DateTimeStore.Now.
    /// </summary>
    public int DailyStreakRemainingSeconds
    {
        get { return (int) (dailyStreakEnd - DateTimeStore.Now).TotalSeconds; }
        private set { dailyStreakEnd = DateTimeStore.Now.AddSeconds(value); }
    }

    private DateTime dailyStreakEnd;
    public bool previousWeekLeaderboardEnabled = false;

    public VersusAvatarKeeper avatarKeeper;
    public VersusAvatarFetcher playerAvatarFetcher;
    public VersusAvatarFetcher opponentAvatarFetcher;


    #endregion

    #region Public Methods

    /// <summary>
    /// Order matters here: the tuning arrays must be filled before Load and Refresh run, and Load
    /// must come before Refresh so the saved deadline is the one checked.
    /// </summary>
    protected override void Init()
    {
        SetParent(PersistentAnchor.Get());

        GameData gd = GameData.instance;
        debugReplays = gd.mockReplayHolder.replays;
        searchConditions = gd.versusSearchConditions;
        betConditions = gd.versusBetConditions;
        fallbackReplayGroups = gd.versusReplayGroups;
        leaderboards = gd.versusLeaderboards;
        streaks = gd.versusStreaks;
        visibilityRequirements = gd.versusRequirements;
        raceRewards = gd.versusRaceRewards;

        replayRequester = CreationHelper.SpawnScriptInstance<VersusReplayRequester>(transform);
        avatarKeeper = CreationHelper.SpawnScriptInstance<VersusAvatarKeeper>(transform);
        playerAvatarFetcher = CreationHelper.SpawnScriptInstance<VersusAvatarFetcher>(transform);
        opponentAvatarFetcher = CreationHelper.SpawnScriptInstance<VersusAvatarFetcher>(transform);

        AppStateEventDispatcher.WillResume += WillAppResume;

        Load();
        Refresh();
    }

    private void WillAppResume()
    {
        Refresh();
    }

    /// <summary>
    /// When the saved deadline has passed, moves it to the coming midnight and resets every tier's
    /// streak and pending redemption. It then passes Refresh and the seconds left to Reinvoke so
    /// the next rollover is checked too; resuming the app also calls it.
    /// </summary>
    public void Refresh()
    {
        if (DailyStreakRemainingSeconds < 0)
        {
            DailyStreakRemainingSeconds = DateTimeUtils.GetSecondsUntilMidnight(DateTime.Now);
            foreach (var tierProgress in tierProgresses)
            {
                tierProgress.streakStep = 0;
                tierProgress.streakToRedeem = -1;
            }
            Save();
        }

        this.Reinvoke(Refresh, DailyStreakRemainingSeconds);
    }

    public void RefreshPlayerAvatar()
    {
        // Uses the fbId from SocialMedia unless PlayFabManager already holds a saved one.
        playerAvatarFetcher.FetchAvatar(!PlayFabManager.Instance.HasFBDataSaved
            ? SocialMedia.instance.fbId
            : PlayFabManager.Instance.SavedFBId);
    }

    /// <summary>
    /// A tier with no visibility entry stays locked. reqRace 0 needs only the boss group to be
    /// unlocked, while reqRace 3 also needs CurrentTotalStep of at least 3.
    /// </summary>
    public bool IsModeUnlocked(int tier)
    {
        VersusVisibilityData d = visibilityRequirements.Find(r => r.tier == tier);
        if (d == null)
            return false;

        BossRaceGroup bossRaceGroup = RaceManager.Instance.GetTierData(d.tier).bossRaceGroup;
        return bossRaceGroup.isUnlocked && (d.reqRace == 0 || d.reqRace <= bossRaceGroup.CurrentTotalStep);
    }

    public BossRaceData GetRequiredBossRace(int tier)
    {
        VersusVisibilityData d = visibilityRequirements.Find(r => r.tier == tier);
        if (d == null)
            return null;

        BossRaceGroup bossRaceGroup = RaceManager.Instance.GetTierData(d.tier).bossRaceGroup;
        // reqRace counts from 1, so reqRace 3 maps to races[2]; the clamp turns reqRace 0 into
        // index 0 and caps large values at the last race.
        return bossRaceGroup.races[Mathf.Clamp(d.reqRace - 1, 0, bossRaceGroup.races.Length - 1)];
    }

    public void SetCarId(int tier, string carId)
    {
        TierProgress p = GetOrCreateProgress(tier);
        p.carId = carId;
        Save();
    }

    public string GetCarId(int tier)
    {
        TierProgress p = GetProgress(tier);
        return p == null ? null : p.carId;
    }

    public bool HasCarForTier(int tier)
    {
        return !string.IsNullOrEmpty(GetCarId(tier));
    }

    private TierProgress GetProgress(int tier)
    {
        return tierProgresses.Find(p => p.tier == tier);
    }

    /// <summary>
    /// Adds the new record to tierProgresses, so the next Save persists it even before any other
    /// field is set.
    /// </summary>
    private TierProgress GetOrCreateProgress(int tier)
    {
        TierProgress p = GetProgress(tier);
        if (p == null)
        {
            p = new TierProgress();
            p.tier = tier;
            tierProgresses.Add(p);
        }

        return p;
    }

    /// <summary>
    /// Returns null when the tier has no car id or CarManager finds no owned car for it.
    /// </summary>
    public CarParams GetCarParams(int tier)
    {
        string carId = GetCarId(tier);

        PlayerCar playerCar = CarManager.Instance.GetPlayerCar(carId);
        if (playerCar != null)
            return playerCar.GetParams();

        return null;
    }

    public bool HasReplays()
    {
        // True only when some found replays have not been used yet; a pool whose every entry was
        // beaten counts as empty.
        return foundReplays != null && foundReplays.Count > 0 && !(disabledReplays.Count == foundReplays.Count);
    }

    public VersusBetData GetBetData(int tier)
    {
        CarParams playerCarParams = GetCarParams(tier);

        // Picks the first bet band whose rating range contains the current car's rating.
        return betConditions.Find(b => b.ratingRange.ContainsValue(playerCarParams.Rating));
    }

    public int GetStreakStep(int tier)
    {
        TierProgress p = GetProgress(tier);
        return p == null ? 0 : p.streakStep;
    }

    public VersusStreakData GetStreakData(int tier)
    {
        return streaks.Find(s => s.tier == tier);
    }

    public int GetStreakMax(int tier)
    {
        VersusStreakData streak = streaks.Find(s => s.tier == tier);
        // A tier with no streak data reports a maximum of 1; otherwise the maximum is the number
        // of reward entries.
        return streak == null ? 1 : streak.rewards.Length;
    }

    /// <summary>
    /// Reward for the step the player is on now; 0 when there is no progress, no streak data, or
    /// every step has been taken.
    /// </summary>
    public int GetNextStreakReward(int tier)
    {
        TierProgress p = GetProgress(tier);
        VersusStreakData streak = streaks.Find(s => s.tier == tier);
        if (streak != null && p != null && p.streakStep < streak.rewards.Length)
            return streak.rewards[p.streakStep];

        return 0;
    }

    public VersusLeaderboardData GetLeaderboardData(int tier)
    {
        return leaderboards.Find(l => l.tier == tier);
    }

    public int GetVersusPoints(int tier)
    {
        TierProgress p = GetProgress(tier);
        return p == null ? 0 : p.versusPoints;
    }

    /// <summary>
    /// Local points are floored at 0, but the leaderboard receives the raw delta. With 3 points and
    /// a delta of -5, the tier stores 0 while -5 is sent to PlayFab.
    /// </summary>
    public void ChangeVersusPoints(int tier, int delta)
    {
        TierProgress p = GetOrCreateProgress(tier);
        p.versusPoints += delta;
        if (p.versusPoints < 0)
            p.versusPoints = 0;

        if (PlayFabManager.Instance.IsLoggedIn)
        {
            PlayFabManager.Instance.UpdateLeaderboardScore(tier, delta);
        }

        Save();
    }

    public void SearchForReplays(int tier, Action completionCallback)
    {
        StartCoroutine(SearchForReplaysCoro(tier, completionCallback));
    }

    /// <summary>
    /// Sets searchingForReplays for the whole search and clears it through ReplaysReceived. The
    /// request is polled once per frame until it finishes, and the callback runs after the lists
    /// are replaced.
    /// </summary>
    private IEnumerator SearchForReplaysCoro(int tier, Action completionCallback)
    {
        searchingForReplays = true;

        CarParams playerCarParams = GetCarParams(tier);
        int rating = playerCarParams.Rating;

        VersusSearchData searchCondition = searchConditions.Find(s => s.ratingRange.ContainsValue(rating));

        VersusReplayResult resp = replayRequester.SearchForReplays(rating, searchCondition);
        while (!resp.IsFinished())
            yield return null;

        if (resp.HasError())
        {
            // On a request error the pool comes only from content replays, MinReplayCount of them
            // if the content group has that many in range.
            List<VersusReplay> mergedReplays = GetReplaysFromContent(rating, MinReplayCount);
            ReplaysReceived(mergedReplays);
        }
        else
        {
            List<VersusReplay> nearbyReplays = resp.replays;

            int numFromContent = searchCondition == null ? 0 : searchCondition.contentDrawCount;

            //Make sure we get enough replays to draw from
            if (numFromContent + nearbyReplays.Count < MinReplayCount)
                numFromContent = MinReplayCount - nearbyReplays.Count;

            List<VersusReplay> contentReplayPool = GetReplaysFromContent(rating, numFromContent);

            List<VersusReplay> mergedReplays = new List<VersusReplay>(nearbyReplays);
            mergedReplays.AddRange(contentReplayPool);

            ReplaysReceived(mergedReplays);
        }

        if (completionCallback != null)
            completionCallback();
    }

    /// <summary>
    /// Finds the content group whose range holds the rating and draws up to count of its replays;
    /// with no matching group the result is empty.
    /// </summary>
    private List<VersusReplay> GetReplaysFromContent(int rating, int count)
    {
        VersusReplayGroup replayGroup = fallbackReplayGroups.Find(rg => rg.ratingRange.ContainsValue(rating));
        List<VersusReplay> contentReplays;
        if (replayGroup != null)
        {
            List<VersusReplay> replayPool = new List<VersusReplay>(replayGroup.replays);
            contentReplays = DrawReplaysFromPool(replayPool, replayGroup.ratingRange, count);
        }
        else
        {
            contentReplays = new List<VersusReplay>();
        }

        return contentReplays;
    }

    /// <summary>
    /// Builds an absolute window around rating: rating 1000 with offsets min 100 and max 50 gives
    /// 900 to 1050.
    /// </summary>
    private List<VersusReplay> DrawReplaysFromPool(List<VersusReplay> replayPool, int rating, IntRange ratingOffsets,
        int targetCount)
    {
        IntRange ratingRange = new IntRange(rating - ratingOffsets.min, rating + ratingOffsets.max);
        return DrawReplaysFromPool(replayPool, ratingRange, targetCount);
    }

    /// <summary>
    /// Keeps only replays whose recorded rating lies in the range, then draws at random from that
    /// filtered copy. The loop stops early once the filtered list is empty, so the result can be
    /// shorter than targetCount.
    /// </summary>
    private List<VersusReplay> DrawReplaysFromPool(List<VersusReplay> replayPool, IntRange ratingRange, int targetCount)
    {
        List<VersusReplay> filteredPools = replayPool.FindAll(r => ratingRange.ContainsValue(r.replay.rating));

        List<VersusReplay> result = new List<VersusReplay>();

        for (int i = 0; i < targetCount; i++)
        {
            if (filteredPools.Count == 0)
                break;

            result.Add(filteredPools.PopRandom());
        }

        return result;
    }


    /// <summary>
    /// Single point where search results are committed: it clears the busy flag and starts a fresh
    /// used-replay list for the new pool.
    /// </summary>
    private void ReplaysReceived(List<VersusReplay> replays)
    {
        searchingForReplays = false;
        foundReplays = replays;
        disabledReplays = new List<VersusReplay>();
    }

    public void MarkReplayUsed(VersusReplay replay)
    {
        disabledReplays.Add(replay);
    }

    /// <summary>
    /// Ignored while a search is running, since ReplaysReceived will replace both lists when that
    /// search ends.
    /// </summary>
    public void ClearReplays()
    {
        if (searchingForReplays)
            return;

        foundReplays.Clear();
        disabledReplays.Clear();
    }


    public bool HasPendingStreak(int tier)
    {
        return GetPendingStreak(tier) != -1;
    }

    public int GetPendingStreak(int tier)
    {
        TierProgress p = GetProgress(tier);
        return p == null ? -1 : p.streakToRedeem;
    }


    /// <summary>
    /// Commits a pending step: with streakToRedeem 2 the tier moves to step 3 and the pending
    /// marker returns to -1. It does nothing for a tier without progress.
    /// </summary>
    public void MarkPendingStreakAsShown(int tier)
    {
        TierProgress p = GetProgress(tier);
        if (p != null)
        {
            p.streakStep = p.streakToRedeem + 1;
            p.streakToRedeem = -1;
            Save();
        }
    }

    /// <summary>
    /// Losses change nothing here. A win retires the replay and queues the current step for
    /// redemption, unless the tier is already at GetStreakMax. Repeated wins before
    /// MarkPendingStreakAsShown queue the same step again.
    /// </summary>
    public void RaceFinished(VersusRaceData race, bool hasWon)
    {
        if (hasWon)
        {
            MarkReplayUsed(race.replay);

            TierProgress p = GetOrCreateProgress(race.Tier);
            //Save streak step to be redeemed
            if (p.streakStep < GetStreakMax(race.Tier))
            {
                p.streakToRedeem = p.streakStep;
            }

            Save();
        }
    }

    /// <summary>
    /// The replay is uploaded only for a logged-in player, keyed by its rating.
    /// </summary>
    public void SaveLocalPlayerReplay(SimCarReplay replay)
    {
        if (PlayFabManager.Instance.IsLoggedIn)
        {
            PlayFabManager.Instance.UpdateReplay(replay.rating, replay.ToJson(false));
        }
    }

    /// <summary>
    /// currentWeek selects the live resettable board; otherwise the previous period's board is
    /// fetched.
    /// </summary>
    public void GetResettableLeaderboardPlayers(int tier, bool currentWeek,
        Action<bool, List<VersusLeaderboardPlayer>> callback)
    {
        if (currentWeek)
        {
            PlayFabManager.Instance.GetLeaderboard(tier, true, callback);
        }
        else
        {
            PlayFabManager.Instance.GetPreviousLeaderboard(tier, callback);
        }
    }

    public void GetGlobalLeaderboardPlayers(int tier, Action<bool, List<VersusLeaderboardPlayer>> callback)
    {
        PlayFabManager.Instance.GetLeaderboard(tier, false, callback);
    }

    /// <summary>
    /// Builds an opponent from the stored replay and copies its inputs after RefreshInputTimes has
    /// been called with the simulation timestep. It then adds the tier's streak reward and versus
    /// currency rewards.
    /// </summary>
    public VersusRaceData GenerateRaceData(int tier, VersusReplay versusReplay, int betValue = 0)
    {
        SimCarReplay replay = versusReplay.replay;
        replay.RefreshInputTimes(GameUtils.SimRaceTimestep);

        VersusRaceData vriData = new VersusRaceData();
        vriData.distance = replay.raceDistance;
        vriData.opponent = new Opponent();
        vriData.opponent.carParams = CarParams.FromDescriptor(replay.carDescriptor);
        vriData.opponent.rating = replay.rating;
        vriData.opponent.name = replay.playerName;
        vriData.opponent.replayInputFrames = replay.inputs;
        vriData.opponent.useReplay = true;
        vriData.targetTime = replay.time;
        vriData.Tier = tier;

        TierProgress p = GetProgress(tier);
        VersusStreakData streak = streaks.Find(s => s.tier == tier);
        int nextStreak = 0;
        // nextStreak stays 0 when the tier has no streak data or every step has been taken.
        if (streak != null && p.streakStep < streak.rewards.Length)
            nextStreak = streak.rewards[p.streakStep];

        VersusRaceRewardData raceRewardData = raceRewards.Find(r => r.tier == tier);
        if (raceRewardData != null)
        {
            vriData.idealStartCashBonus = raceRewardData.versusForIdealStart;
            vriData.idealShiftCashBonus = raceRewardData.versusForIdealShift;
            vriData.winReward = Reward.WithCurrency(CurrencyType.Versus, raceRewardData.versusForWin);
            vriData.loseReward = Reward.WithCurrency(CurrencyType.Versus, raceRewardData.versusForLoss);
        }

        vriData.SetDefaultStrings("versus_battle_vs", String.Empty);
        vriData.streakReward = Reward.WithCash(nextStreak);
        // The sprites are built from whatever texture each fetcher holds when this runs; the
        // opponent fetch is only started here.
        vriData.playerAvatarSprite = GetRacerAvatarSprite(playerAvatarFetcher.avatarTexture);
        opponentAvatarFetcher.FetchAvatar(versusReplay.facebookId);
        vriData.opponentAvatarSprite = GetRacerAvatarSprite(opponentAvatarFetcher.avatarTexture);
        vriData.betValue = betValue;
        vriData.replay = versusReplay;

        return vriData;
    }

    /// <summary>
    /// Sets pixels per unit to width / 128, so the sprite spans 128 units at any texture size: a
    /// 256-pixel texture gets 2 pixels per unit.
    /// </summary>
    private Sprite GetRacerAvatarSprite(Texture2D tex)
    {
        return tex
            ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f),
                tex.width / 128f)
            : null;
    }

    /// <summary>
    /// Writes the whole state as one JSON string, so every tier's record and the streak deadline
    /// are saved together.
    /// </summary>
    private void Save()
    {
        VersusSave data = new VersusSave();
        data.streakEndDate = dailyStreakEnd;
        data.progresses = tierProgresses;
        SaveManager.Instance.SetString(PrefsKey, JsonMapper.ToJson(data));
    }

    /// <summary>
    /// A missing or empty save leaves the defaults. A parse failure is caught and ignored, so the
    /// defaults stay as well, and a null progress list is replaced by an empty one.
    /// </summary>
    private void Load()
    {
        string json = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                VersusSave data = JsonMapper.ToObject<VersusSave>(json);
                dailyStreakEnd = data.streakEndDate;
                tierProgresses = data.progresses;

                if (tierProgresses == null)
                    tierProgresses = new List<TierProgress>();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Builds a fake board: the local player plus 20 random players, sorted by points with the
    /// highest first and numbered from 1.
    /// </summary>
    private void GenerateDebugLeaderboardPlayers(int tier, Action<List<VersusLeaderboardPlayer>> callback)
    {
        if (callback == null)
            return;

        List<VersusLeaderboardPlayer> debugPlayers = new List<VersusLeaderboardPlayer>();


        VersusLeaderboardData leaderboardData = GetLeaderboardData(tier);
        if (leaderboardData == null)
        {
            callback(debugPlayers);
            return;
        }


        TierProgress p = GetProgress(tier);
        VersusLeaderboardPlayer localPlayer = new VersusLeaderboardPlayer();
        localPlayer.id = localPlayerId;
        localPlayer.points = p == null ? 0 : p.versusPoints;
        localPlayer.name = PlayerData.Name;
        localPlayer.isLocal = true;
        debugPlayers.Add(localPlayer);

        for (int i = 0; i < 20; ++i)
        {
            debugPlayers.Add(new VersusLeaderboardPlayer()
            {
                id = "Player" + i,
                points = UnityEngine.Random.Range(1, 1000),
                name = "Player" + i,
            });
        }

        debugPlayers.Sort((x, y) => -x.points.CompareTo(y.points));
        for (int i = 0; i < debugPlayers.Count; i++)
        {
            VersusLeaderboardPlayer player = debugPlayers[i];
            player.pos = i + 1;
        }

        // If the local player ranks within the top block, the first top + above + below entries
        // are kept.
        if (localPlayer.pos <= leaderboardData.displayPlayersTopCount)
        {
            int cnt = leaderboardData.displayPlayersTopCount + leaderboardData.displayPlayersAboveCount +
                      leaderboardData.displayPlayersBelowCount;
            debugPlayers.RemoveRange(cnt, debugPlayers.Count - cnt);
        }
        else
        {
            // Otherwise positions below displayPlayersTopCount stay, plus a window around the
            // player. With top 3, above 2, below 2 and the player at 10, positions 1, 2 and 8 to
            // 12 remain.
            debugPlayers.RemoveAll(other =>
                other.pos >= leaderboardData.displayPlayersTopCount &&
                (other.pos < localPlayer.pos - leaderboardData.displayPlayersAboveCount ||
                 other.pos > localPlayer.pos + leaderboardData.displayPlayersBelowCount));
        }

        callback(debugPlayers);
    }

    /// <summary>
    /// Runs synchronously from the mock replay list. Without a search condition for the rating it
    /// ends early and leaves the current lists untouched. Otherwise it draws twice around the
    /// rating, removing the first picks from the pool before the second draw, then adds content
    /// replays.
    /// </summary>
    public void GetDebugReplays(int tier, Action completionCallback)
    {
        searchingForReplays = true;

        CarParams playerCarParams = GetCarParams(tier);
        int rating = playerCarParams.Rating;

        VersusSearchData searchCondition = searchConditions.Find(s => s.ratingRange.ContainsValue(rating));

        List<VersusReplay> replayPool = new List<VersusReplay>(debugReplays);
        List<VersusReplay> allReplays = new List<VersusReplay>();

        if (searchCondition == null)
        {
            searchingForReplays = false;

            if (completionCallback != null)
                completionCallback();

            return;
        }

        List<VersusReplay> replaysFromFirstDraw =
            DrawReplaysFromPool(replayPool, rating, searchCondition.firstDrawRange, searchCondition.firstDrawCount);
        allReplays.AddRange(replaysFromFirstDraw);

        replayPool.RemoveRange(replaysFromFirstDraw);
        List<VersusReplay> replaysFromSecondDraw =
            DrawReplaysFromPool(replayPool, rating, searchCondition.secondDrawRange, searchCondition.secondDrawCount);
        allReplays.AddRange(replaysFromSecondDraw);


        VersusReplayGroup replayGroup = fallbackReplayGroups.Find(rg => rg.ratingRange.ContainsValue(rating));

        List<VersusReplay> contentReplays;
        if (replayGroup != null)
        {
            List<VersusReplay> contentReplayPool = new List<VersusReplay>(replayGroup.replays);
            contentReplays = DrawReplaysFromPool(contentReplayPool, replayGroup.ratingRange,
                searchCondition.contentDrawCount);
        }
        else
        {
            contentReplays = new List<VersusReplay>();
        }

        allReplays.AddRange(contentReplays);

        ReplaysReceived(allReplays);

        if (completionCallback != null)
            completionCallback();
    }

    /// <summary>
    /// Fakes up to four opponents, each on a different car from the tier, with no recorded inputs,
    /// a quarter-mile distance and a fixed time of 20000.
    /// </summary>
    public void GetDummyReplays(int tier, Action completionCallback)
    {
        List<VersusReplay> result = new List<VersusReplay>();

        List<CarData> potentialCars = new List<CarData>(CarManager.Instance.GetCarsByTier(tier.ToString(), false));
        for (int i = 0; i < 4 && potentialCars.Count > 0; ++i)
        {
            CarData randomCar = potentialCars.PopRandom();
            result.Add(new VersusReplay()
            {
                facebookId = string.Empty,
                playfabId = string.Empty,
                replay = new SimCarReplay()
                {
                    playerName = GameData.instance.opponentNames.GetRandom(),
                    rating = randomCar.ratingBase,
                    carDescriptor = new CarDescriptor()
                    {
                        id = randomCar.id,
                        decalId = "1",
                        colorId = UnityEngine.Random.Range(0, GameData.instance.carColors.Length),
                    },
                    inputs = new CarInputFrame[0],
                    raceDistance = RaceDistance.Quarter,
                    time = 20000
                }
            });
        }

        ReplaysReceived(result);

        if (completionCallback != null)
            completionCallback();
    }

    /// <summary>
    /// Clamps step to between 0 and GetStreakMax, and does not call Save, so the change persists
    /// only when a later call saves.
    /// </summary>
    public void DebugSetStreak(int tier, int step)
    {
        GetOrCreateProgress(tier).streakStep = Mathf.Clamp(step, 0, GetStreakMax(tier));
    }

    #endregion
}
