/*
 * Runs the persistent multiplayer component. It decides whether multiplayer is on, loads per-tier
 * leaderboard scores one at a time, and turns a normal race into a multiplayer race by picking a
 * leaderboard opponent and tuning the AI car to a reference time. Init spawns the component. On
 * Android a coroutine first reads a remote JSON flag, cached in PlayerPrefs; if multiplayer is
 * enabled it then builds per-tier target-time tables, queues leaderboard loads and starts
 * MultiplayerDataRefresher. Loads are handled in sequence through shared static state:
 * isDataLoading, currentLoadingLeaderboardId and pendingLeaderboards. Each completion advances the
 * queue through UpdatePendingLeaderboardsList. GoRaceMultiplayer sends each race variant to a
 * per-mode method that picks an opponent and calls CreateMultiplayerRace.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Telemetry;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MultiplayerController : MonoBehaviour
{
	public MultiplayerRacer currentPlayer;
	public MultiplayerRacer currentOpponent;

	public static Opponent nextUsedOpponent;
	/// <summary>
	/// Read once when the class is first used. GetMultiplayerSetverStatus can overwrite both this
	/// and the stored pref, and InitInternalCor forces it false on every platform except Android.
	/// </summary>
	static bool multiplayerEnabled = PlayerPrefs.GetInt("multiplayer_enabled", 0) == 1;
	static string logTag = "[AMP] ";
	/// <summary>
	/// Last value reported by Connectivity.networkStateChange; it starts false until the first
	/// event arrives.
	/// </summary>
	static bool connectionState = false;

	/// <summary>
	/// Set by the no-connection popup. While it is true, CanUseMultiplayer returns false unless a
	/// multiplayer race is in progress; SwitchBackToMultiplayer clears it.
	/// </summary>
	public static bool lostConnectionInThisSession = false;

	public static string debugMpOpponentName = "MpPlayer";
	public static string debugMpOpponentAvatarUrl = string.Empty;

	List<int> rankingRacePos;

	static int loadScoresInterations = 0;
	/// <summary>
	/// The setter clamps at 5, so setting 7 stores 5. Forced reloads in GetAllDataForTier raise it,
	/// and InitLoadedScores only compares it with 0.
	/// </summary>
	static int LoadScoresInterations
	{
		get => loadScoresInterations;

		set
		{
			if (value > 5)
			{
				loadScoresInterations = 5;
			}
			else
			{
				loadScoresInterations = value;
			}
		}
	}
	/// <summary>
	/// True while a forced reload chain runs; GetAllDataForTier returns early while it is set, and
	/// UpdatePendingLeaderboardsList clears it once the queue is empty.
	/// </summary>
	static bool isForcingReload = false;

	/// <summary>
	/// ConnectionState sets this flag. ConnectionStatePopup does nothing unless it is set and
	/// clears it on every run, so one network change yields at most one popup.
	/// </summary>
	static bool showConnectionPopup = false;
	/// <summary>
	/// Holds reference times for each race mode in one tier, read from GameData.instance.raceTiers.
	/// The constructor takes a zero-based tier but stores tier + 1; for example, TimeSource(0) has
	/// tier 1 and reads raceTiers[0]. raceTimes is filled at indexes 0 to 4 in RaceMode order,
	/// which the go-race methods depend on when they index with (int)RaceMode.
	/// </summary>
	[System.Serializable]
	public class TimeSource
	{
		public MultiplayerRaceTime[] raceTimes;

		public int tier;

		public TimeSource(int tier)
		{
			this.tier = tier + 1;

			raceTimes = new MultiplayerRaceTime[5];
			Setup(MultiplayerRaceTime.RaceMode.RankingRace, tier, 0);
			Setup(MultiplayerRaceTime.RaceMode.StreetRace, tier, 1);
			Setup(MultiplayerRaceTime.RaceMode.LimitedRace, tier, 2);
			Setup(MultiplayerRaceTime.RaceMode.SponsorRace, tier, 3);
			Setup(MultiplayerRaceTime.RaceMode.MasterRace, tier, 4);
		}

		public void Setup(MultiplayerRaceTime.RaceMode raceMode, int tier, int propindex)
		{
			raceTimes[propindex] = new MultiplayerRaceTime(raceMode, GameData.instance.raceTiers[tier]);
		}

		[System.Serializable]
		public class MultiplayerRaceTime
		{
			public enum RaceMode
			{
				RankingRace, StreetRace, LimitedRace, SponsorRace, MasterRace
			}

			public int[] targetTimes;
			public int[] targetTimesModMinus;
			public int[] targetTimesModPlus;

			public RaceMode raceMode;

			public MultiplayerRaceTime(RaceMode raceMode, RaceTier raceTier)
			{
				this.raceMode = raceMode;
				SetTargetTimes(raceMode, raceTier);
			}

			/// <summary>
			/// Copies each race's targetTime in group order, so targetTimes[k] belongs to race k.
			/// Only StreetRace fills the minus and plus arrays. The mode names differ from the
			/// group names: LimitedRace reads modifiedGroup and SponsorRace reads limitedRaceGroup.
			/// </summary>
			void SetTargetTimes(RaceMode raceMode, RaceTier raceTier)
			{
				int i = 0;
				switch (raceMode)
				{
					case RaceMode.RankingRace:
						targetTimes = new int[raceTier.influenceRaceGroup.races.Length];

						foreach (InfluenceRaceData rd in raceTier.influenceRaceGroup.races)
						{
							targetTimes[i] = rd.targetTime;
							i++;
						}
						break;
					case RaceMode.StreetRace:
						targetTimes = new int[raceTier.zoneRaceGroup.races.Length];
						targetTimesModMinus = new int[raceTier.zoneRaceGroup.races.Length];
						targetTimesModPlus = new int[raceTier.zoneRaceGroup.races.Length];

						foreach (ZoneRaceData rd in raceTier.zoneRaceGroup.races)
						{
							targetTimes[i] = rd.targetTime;
							targetTimesModMinus[i] = rd.targetTimeModMinus;
							targetTimesModPlus[i] = rd.targetTimeModPlus;
							i++;
						}
						break;
					case RaceMode.LimitedRace:
						targetTimes = new int[raceTier.modifiedGroup.races.Length];

						foreach (ModifiedRaceData rd in raceTier.modifiedGroup.races)
						{
							targetTimes[i] = rd.targetTime;
							i++;
						}
						break;
					case RaceMode.SponsorRace:
						targetTimes = new int[raceTier.limitedRaceGroup.races.Length];

						foreach (LimitedRaceData rd in raceTier.limitedRaceGroup.races)
						{
							targetTimes[i] = rd.targetTime;
							i++;
						}
						break;
					case RaceMode.MasterRace:
						targetTimes = new int[raceTier.masterRaceGroup.races.Length];

						foreach (MasterRaceData rd in raceTier.masterRaceGroup.races)
						{
							targetTimes[i] = rd.targetTime;
							i++;
						}
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// One entry per tier at index tier - 1, built by InitTimeSource.
	/// </summary>
	public TimeSource[] timeSource;

	public static string lastKnownPlayerAvatarUrl;

	public static GameServicesScore playerScore;
	static bool isDataLoading = false;
	public static LeaderboardID currentLoadingLeaderboardId;
	/// <summary>
	/// Leaderboards waiting while another request is in flight, without duplicates; the head is
	/// started whenever the current one finishes.
	/// </summary>
	static List<LeaderboardID> pendingLeaderboards;
	/// <summary>
	/// Sized TierCount + 1 so the go-race methods can index it directly by one-based tier.
	/// InitLoadedScores writes the slot numbered by loadedLeaderboards.
	/// </summary>
	public static int[] startPos;
	/// <summary>
	/// Counts completed half-mile leaderboard loads, and is used as a tier number by
	/// InitLoadedScores.
	/// </summary>
	public static int loadedLeaderboards = 0;

	static bool _raceWasRestarted;
	static bool _declinedMultiplayer;
	static bool _isInMultiplayerRace;

	public static bool RaceWasRestarted { get => _raceWasRestarted; set => _raceWasRestarted = value; }

	public static bool DeclinedMultiplayer { get => _declinedMultiplayer; set => _declinedMultiplayer = value; }

	public static bool IsInMultiplayerRace { get => _isInMultiplayerRace; set => _isInMultiplayerRace = value; }

	static bool hasCheckedSavedData = false;
	public static MultiplayerController instance;

	/// <summary>
	/// instance is assigned before the coroutine starts because ContinueLoad calls
	/// instance.InitTimeSource.
	/// </summary>
	public static void Init()
	{
		var mp = CreationHelper.SpawnScriptInstance<MultiplayerController>(PersistentAnchor.Get());
		mp.name = "Multiplayer";

		instance = mp;

		instance.StartCoroutine(instance.InitInternalCor());
	}

	bool IsMultiplayerAvailable()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// The server status is awaited first, so ContinueLoad sees the remote flag instead of the
	/// cached one.
	/// </summary>
	IEnumerator InitInternalCor()
	{
		if (IsMultiplayerAvailable())
		{
			yield return StartCoroutine(GetMultiplayerSetverStatus());
		}
		else
		{
			multiplayerEnabled = false;
		}

		yield return StartCoroutine(ContinueLoad());
	}

	/// <summary>
	/// Polls the request for up to 5 seconds, counted with Time.deltaTime. It then parses the body
	/// as a flat string dictionary. Only the exact value "true" enables multiplayer; any other
	/// value disables it, and the result is stored in PlayerPrefs.
	/// </summary>
	IEnumerator GetMultiplayerSetverStatus()
	{
		var url = "https://content.example/balance/and/config/MultiplayerJson.txt";

		WWW www = new WWW(url);
		float timer = 0f;
		float timeOut = 5f;
		bool failed = false;
		while (!www.isDone)
		{
			if (timer > timeOut) { failed = true; break; }
			timer += Time.deltaTime;
			yield return null;
		}

		if (failed && www.error != null)
		{
			www.Dispose();
		}

		yield return www;

		var mpKey = "multiplayer_enabled";
		// On a request error, or when the key is missing, the value loaded from PlayerPrefs stays
		// in effect.
		if (www.error == null)
		{
			string responseStr = www.text;
			Dictionary<string, string> data = MIVEFEN.LitJson.JsonMapper.ToObject<Dictionary<string, string>>(responseStr);

			if (data.ContainsKey(mpKey))
			{
				if (data[mpKey].Equals("true"))
				{
					PlayerPrefs.SetInt(mpKey, 1);
					multiplayerEnabled = true;
				}
				else
				{
					PlayerPrefs.SetInt(mpKey, 0);
					multiplayerEnabled = false;
				}

				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// The order matters. startPos must exist before leaderboard callbacks write to it. The time
	/// tables must exist before any race. MultiplayerPlayerData.Init and pendingLeaderboards must
	/// exist before GetAllDataForTier, because GetPlayerScore checks saved data and queues into
	/// that list.
	/// </summary>
	IEnumerator ContinueLoad()
	{
		if (multiplayerEnabled)
		{
			Connectivity.networkStateChange += ConnectionState;

			startPos = new int[RaceManager.Instance.TierCount + 1];

			instance.InitTimeSource();

			MultiplayerPlayerData.Init();
			pendingLeaderboards = new List<LeaderboardID>();

			GetAllDataForTier();

			MultiplayerDataRefresher.Init();
			MultiplayerDataRefresher.instance.StartRefreshCheck();
			MultiplayerDataRefresher.instance.RankingRefresh();

			yield return new WaitForSecondsRealtime(1f);
		}

		yield return null;
	}

	void RefreshPlayer()
	{
	}

	void RefreshOpponentAvatar(Opponent opponent)
	{
	}

	/// <summary>
	/// Shows a popup only when no other popup is open, the tutorial is done and the Menu scene is
	/// active. The flag is cleared even when those conditions block the popup, so a blocked notice
	/// is dropped.
	/// </summary>
	public static void ConnectionStatePopup()
	{
		if (showConnectionPopup == false) { return; }

		var cState = connectionState;

		if (PopupManager.HasActivePopups() == false && TutorialManager.Instance.IsDone() && IsInMenu() == true)
		{

			//If there is no connection show alert
			if (cState == false && lostConnectionInThisSession == false)
			{
				lostConnectionInThisSession = true;

				var popup = PopupManager.GetCleanPopup();
				popup.Init();
				popup.HideLabel();
				popup.SetBody("fork_no_internet");
				popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, () => RefreshMapPane(), true, "popup_ok"));
			}
			else if (cState == true && DeclinedMultiplayer == false)
			{
				//There is connection and its safe to show dialog.
				var popup = PopupManager.GetCleanPopup();
				// Closing the dialog or pressing No sets DeclinedMultiplayer, which stops later
				// "internet back" prompts.
				popup.Init(() => DontSwitchBackToMultiplayer());
				popup.HideLabel();
				popup.SetBody("fork_internet_back");
				popup.SetButtons(
				new PopupButtonParams(PopupButton.Variant.Orange, () => DontSwitchBackToMultiplayer(), true, "popup_no"),
				new PopupButtonParams(PopupButton.Variant.Green, () => SwitchBackToMultiplayer(), true, "popup_yes")
				);
			}
		}

		showConnectionPopup = false;

		// Going offline resets the busy flag so a later GetPlayerScore call can start a new
		// request.
		if (cState == false)
		{ isDataLoading = false; }
	}



	/// <summary>
	/// Handler for Connectivity.networkStateChange. Outside the menu it only records the state, and
	/// the flag stays set for a later ConnectionStatePopup call.
	/// </summary>
	static void ConnectionState(bool state)
	{
		connectionState = state;
		showConnectionPopup = true;

		if (IsInMenu() == true)
		{
			ConnectionStatePopup();
		}
	}

	static void DontSwitchBackToMultiplayer()
	{
		DeclinedMultiplayer = true;
	}
	/// <summary>
	/// Clears the lost-connection flag only when connected and in the menu, which lets
	/// CanUseMultiplayer return true again.
	/// </summary>
	static void SwitchBackToMultiplayer()
	{
		if (Connectivity.IsInternetConnected() && IsInMenu() == true)
		{
			lostConnectionInThisSession = false;
		}
	}

	/// <summary>
	/// Saved data is checked once per run; after that it reloads scores and refreshes the map.
	/// </summary>
	static void ContinueSwitchToMultiplayer()
	{
		instance.RefreshPlayer();
		if (hasCheckedSavedData == false)
		{
			hasCheckedSavedData = true;
			MultiplayerPlayerData.CheckSavedData();
		}
		GetAllDataForTier();
		RefreshMapPane();
	}

	/// <summary>
	/// Any exception is swallowed, so a missing menu or map pane does not stop the caller.
	/// </summary>
	static void RefreshMapPane()
	{
		try
		{
			foreach (MapTier mapTier in MenuControl.instance.mapPane.tiers)
			{
				mapTier.RefreshMultiplayerStatus();
			}
		}
		catch (System.Exception)
		{

		}
	}

	static void AuthAndSwitch()
	{
	}

	static void PlayerAuthenticated()
	{
		ContinueSwitchToMultiplayer();
	}

	public static bool CanUseMultiplayer(RaceVariant raceVariant)
	{
		bool canUseInRaceVariant;
		switch (raceVariant)
		{
			case RaceVariant.Influence:
			case RaceVariant.Zone:
			case RaceVariant.Modified:
			case RaceVariant.Limited:
			case RaceVariant.Master:
				canUseInRaceVariant = true;
				break;

			default:
				canUseInRaceVariant = false;
				break;
		}

		// Multiplayer needs both a supported variant (five are listed) and the general
		// availability check.
		return canUseInRaceVariant && CanUseMultiplayer();
	}

	public static bool CanUseMultiplayer()
	{
		var isInternetConnected = Connectivity.IsInternetConnected();

		// IsInMultiplayerRace overrides every other condition, so a race already under way keeps
		// multiplayer status after losing connection.
		return (isInternetConnected && !lostConnectionInThisSession && TutorialManager.Instance.IsDone() && multiplayerEnabled) || IsInMultiplayerRace;
	}

	/// <summary>
	/// Requests the quarter-mile and half-mile leaderboards for tiers 1 through
	/// ClampedUnlockedTier, capped at 5 here. For example, tier 3 gives six requests: the first
	/// starts and the rest are queued. lockDataIncrease lets periodic reloads skip the reload
	/// counter.
	/// </summary>
	public static void GetAllDataForTier(bool forceReload = false, bool lockDataIncrease = false)
	{
		if (isForcingReload == true || Connectivity.IsInternetConnected() == false) { return; }

		isForcingReload = forceReload;

		if (forceReload == true && lockDataIncrease == false) { LoadScoresInterations++; }

		int current_tier = RaceManager.Instance.ClampedUnlockedTier;

		GetPlayerScore(LeaderboardID.Tier_1_BestTimeQuarterMile, forceReload);
		GetPlayerScore(LeaderboardID.Tier_1_BestTimeHalfMile, forceReload);
		if (current_tier >= 2)
		{
			GetPlayerScore(LeaderboardID.Tier_2_BestTimeQuarterMile, forceReload);
			GetPlayerScore(LeaderboardID.Tier_2_BestTimeHalfMile, forceReload);
		}
		if (current_tier >= 3)
		{
			GetPlayerScore(LeaderboardID.Tier_3_BestTimeQuarterMile, forceReload);
			GetPlayerScore(LeaderboardID.Tier_3_BestTimeHalfMile, forceReload);
		}
		if (current_tier >= 4)
		{
			GetPlayerScore(LeaderboardID.Tier_4_BestTimeQuarterMile, forceReload);
			GetPlayerScore(LeaderboardID.Tier_4_BestTimeHalfMile, forceReload);
		}
		if (current_tier >= 5)
		{
			GetPlayerScore(LeaderboardID.Tier_5_BestTimeQuarterMile, forceReload);
			GetPlayerScore(LeaderboardID.Tier_5_BestTimeHalfMile, forceReload);
		}
	}

	/// <summary>
	/// Skips leaderboards that already have saved data unless the reload is forced. While a request
	/// is busy, it queues the ID; otherwise it marks the ID as current.
	/// </summary>
	static void GetPlayerScore(LeaderboardID leaderboardId, bool forceReload = false)
	{
		if (MultiplayerPlayerData.HasSavedData(leaderboardId) && !forceReload) { return; }

		if (isDataLoading == true)
		{
			if (pendingLeaderboards.Contains(leaderboardId) == false)
			{
				pendingLeaderboards.Add(leaderboardId);
			}
			return;
		}

		isDataLoading = true;
		currentLoadingLeaderboardId = leaderboardId;

		var id = GameServicesIds.leaderboardIDMap[leaderboardId];
	}

	/// <summary>
	/// Records the score under currentLoadingLeaderboardId, so that ID must still match the request
	/// that produced this score.
	/// </summary>
	void PlayerScoreLoadSuccess(GameServicesScore loadedPlayerScore)
	{
		playerScore = loadedPlayerScore;

		MultiplayerPlayerData.AddCurrentPlayerData(currentLoadingLeaderboardId, playerScore);
	}

	/// <summary>
	/// For errors other than these two statuses, advances the queue so one failed leaderboard does
	/// not hold up the rest.
	/// </summary>
	void PlayerScoreLoadFailure(string leaderboardId, string error)
	{
		if (error.Equals("STATUS_NETWORK_ERROR_NO_DATA") || error.Equals("STATUS_OK"))
		{
		}
		else
		{
			UpdatePendingLeaderboardsList();
		}
	}

	void ScoresLoaded(List<GameServicesScore> scores)
	{
		InitLoadedScores(scores);
	}

	public void InitLoadedScores(List<GameServicesScore> scores, bool isFromCache = false)
	{
		// If the first entry is not rank 1, the list is reversed; for example, ranks 10..1 become
		// 1..10.
		if (scores.Count > 0 && scores[0].rank > 1) { scores.Reverse(); }

		var player = 0;
		if (playerScore != null && player > 0)
		{
			scores.RemoveAt(player);
		}

		// player is 0, so the start is half the count; 20 scores give 10. The start falls back to
		// 0 when the list is empty or no forced reload has raised the counter.
		var startPos = (scores.Count / 2 + player);
		var endPos = scores.Count;
		if (startPos >= endPos || loadScoresInterations == 0)
		{
			startPos = 0;
		}

		if (isFromCache == false)
		{
			MultiplayerPlayerData.AddData(currentLoadingLeaderboardId, scores);
		}

		// Only half-mile loads advance loadedLeaderboards. The startPos slot is the count of
		// completed half-mile loads, not the leaderboard's own tier; the second one writes
		// startPos[2].
		if (currentLoadingLeaderboardId.ToString().Contains("Half"))
		{
			loadedLeaderboards++;

			if (loadedLeaderboards < MultiplayerController.startPos.Length)
			{
				MultiplayerController.startPos[loadedLeaderboards] = startPos;
				SetRankingOpponents();
			}
		}

		UpdatePendingLeaderboardsList();

		// Only for fresh data in the menu: the map items of tier loadedLeaderboards (array index
		// minus one) recheck their load status.
		if (isFromCache == false && IsInMenu() == true && loadedLeaderboards > 0)
		{
			var tiers = MenuControl.instance.mapPane.tiers;
			if (tiers.Length >= loadedLeaderboards)
			{
				var raceItems = tiers[loadedLeaderboards - 1].itemsAnchor.GetComponentsInChildren<RaceMapItem>();

				foreach (RaceMapItem ri in raceItems)
				{
					ri.CheckMultiplayerLoadStatus(loadedLeaderboards);
				}
			}
		}


	}

	static bool IsInMenu()
	{
		return SceneManager.GetActiveScene().name == "Menu" ? true : false;
	}

	/// <summary>
	/// Removes the finished ID, clears the busy state and starts the queue head with the current
	/// forced flag; GetPlayerScore then makes it current.
	/// </summary>
	void UpdatePendingLeaderboardsList()
	{
		if (pendingLeaderboards == null) { return; }
		if (pendingLeaderboards.Contains(currentLoadingLeaderboardId))
		{
			pendingLeaderboards.Remove(currentLoadingLeaderboardId);
		}

		isDataLoading = false;
		currentLoadingLeaderboardId = LeaderboardID.empty_id;

		if (pendingLeaderboards.Count > 0)
		{
			GetPlayerScore(pendingLeaderboards[0], isForcingReload);
		}
		else { isForcingReload = false; }
	}

	void InitTimeSource()
	{
		var tiers = RaceManager.Instance.TierCount;
		timeSource = new TimeSource[tiers];

		for (int i = 0; i < tiers; i++)
		{
			timeSource[i] = new TimeSource(i);
		}
	}

	/// <summary>
	/// A null opponent starts no race and leaves nextUsedOpponent null. Otherwise the race's
	/// opponent takes the leaderboard name, and a quarter-mile simulation on cloned car params
	/// picks the engine multiplier that best matches refTime. Decal and colour are set to random.
	/// </summary>
	static void CreateMultiplayerRace(int tier, int refTime, Opponent multiOp, RaceData raceData)
	{
		if (multiOp == null)
		{
			return;
		}
		else
		{
			nextUsedOpponent = multiOp;
		}

		var raceOp = raceData.opponent;
		raceOp.name = multiOp.name;

		GameSimulator sim = new GameSimulator();
		sim.Setup(raceOp.carParams.Clone(), RaceDistance.Quarter, raceData.DifficultyRating);
		int newMult = sim.FindBestEngineMult(refTime);
		raceOp.baseEngineMultPercent = newMult;

		raceData.opponent.carParams.decalId = "random";
		raceData.opponent.carParams.colorId = -1;
		instance.RefreshOpponentAvatar(raceOp);

		MenuControl.instance.GoRace(raceData);
	}

	/// <summary>
	/// Takes the reference time from the ranking table at the current step and the opponent from
	/// rankingOpponents[tier, step]. In the editor the opponent stays null, so no race starts.
	/// </summary>
	void InfluenceGoRace(RaceData raceData)
	{
		int tier = raceData.Tier;
		var influenceGroup = RaceManager.Instance.GetTierData(tier).influenceRaceGroup;
		var progression = influenceGroup.CurrentStep;

		var currentStep = progression;
		var tt = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.RankingRace];
		var basicRefTime = tt.targetTimes[currentStep];

		Opponent multiOp = null;

		if (!Application.isEditor)
		{
			var pos = currentStep;
			multiOp = MultiplayerPlayerData.rankingOpponents[tier, pos];
		}

		if (multiOp != null)
		{

		}

		CreateMultiplayerRace(tier, basicRefTime, multiOp, raceData);
	}

	void StreetGoRace(RaceData raceData)
	{
		int tier = raceData.Tier;
		bool isHalfMile = false;
		// Leaderboard position is startPos[tier] plus a random 0..9; for example, startPos 10
		// gives 10..19.
		var startPosModifier = startPos[tier] + GetRandomNumber();
		var basicRefTime = 0;
		Opponent multiOp = null;

		if (!Application.isEditor)
		{
			multiOp = MultiplayerPlayerData.OpponentFromScorePosition(startPosModifier, GetLeaderboardIdForTier(tier, isHalfMile));
		}

		var timeWindow = -1 * timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModMinus[0];
		var timeWindowPlus = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModPlus[0];

		switch (RaceManager.Instance.GetTierData(tier).zoneRaceGroup.Rank)
		{
			case ZoneRaceData.Rank.Novice:
				basicRefTime = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimes[0];
				break;

			// Amateur rank switches to the half-mile leaderboard and to slot 1 of the street
			// times; Novice keeps slot 0 and the window set before the switch.
			case ZoneRaceData.Rank.Amateur:
				if (!Application.isEditor)
				{
					isHalfMile = true;
					multiOp = MultiplayerPlayerData.OpponentFromScorePosition(startPosModifier, GetLeaderboardIdForTier(tier, isHalfMile));
				}
				basicRefTime = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimes[1];
				timeWindow = -1 * timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModMinus[1];
				timeWindowPlus = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModPlus[1];
				break;

			case ZoneRaceData.Rank.Pro:
				basicRefTime = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimes[2];
				timeWindow = -1 * timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModMinus[2];
				timeWindowPlus = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.StreetRace].targetTimesModPlus[2];
				break;
		}

		// Random.Range with ints excludes the upper bound, so minus 20 and plus 30 give an offset
		// from -20 to 29.
		int addedTime = Random.Range(timeWindow, timeWindowPlus);
		basicRefTime += addedTime;

		if (multiOp != null)
		{

		}

		CreateMultiplayerRace(tier, basicRefTime, multiOp, raceData);
	}

	/// <summary>
	/// Draws a value from 0 to interval - 1 that is not already in the list. With no targetList, as
	/// in StreetGoRace, a new list is made each call, so the loop ends on the first draw.
	/// </summary>
	int GetRandomNumber(int interval = 10, List<int> targetList = null)
	{
		var rankingRacePos = targetList;
		if (rankingRacePos == null || rankingRacePos.Count >= interval) { rankingRacePos = new List<int>(); }

		int rndNum;
		do
		{
			rndNum = UnityEngine.Random.Range(0, interval);
		}
		while (rankingRacePos.Count >= interval || rankingRacePos.Contains(rndNum));

		rankingRacePos.Add(rndNum);
		return rndNum;
	}

	void LimitedGoRace(RaceData raceData)
	{
		int tier = raceData.Tier;
		bool isHalfMile = false;

		var limitedGroup = RaceManager.Instance.GetTierData(tier).limitedRaceGroup;
		var progression = limitedGroup.CurrentStep;

		var posModifier = startPos[tier] + progression;
		// Picks a position from startPos[tier] + step up to MaxStep, with the top excluded; for
		// example, 10 + 2 with MaxStep 24 gives 12..23.
		posModifier = UnityEngine.Random.Range(posModifier, limitedGroup.MaxStep);

		var currentStep = progression;
		var tt = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.SponsorRace];
		var basicRefTime = tt.targetTimes[currentStep];

		Opponent multiOp = null;

		if (!Application.isEditor)
		{
			multiOp = MultiplayerPlayerData.OpponentFromScorePosition(posModifier, GetLeaderboardIdForTier(tier, isHalfMile));
		}

		if (multiOp != null)
		{

		}

		CreateMultiplayerRace(tier, basicRefTime, multiOp, raceData);
	}

	/// <summary>
	/// Deterministic position startPos[tier] + step; times come from the LimitedRace slot, which
	/// holds modifiedGroup times.
	/// </summary>
	void ModifiedRaceGo(RaceData raceData)
	{
		int tier = raceData.Tier;
		bool isHalfMile = false;

		var modifiedGroup = RaceManager.Instance.GetTierData(tier).modifiedGroup;
		var progression = modifiedGroup.CurrentStep;

		var posModifier = startPos[tier] + progression;

		var currentStep = progression;
		var tt = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.LimitedRace];
		var basicRefTime = tt.targetTimes[currentStep];

		Opponent multiOp = null;

		if (!Application.isEditor)
		{
			multiOp = MultiplayerPlayerData.OpponentFromScorePosition(posModifier, GetLeaderboardIdForTier(tier, isHalfMile));
		}

		if (multiOp != null)
		{

		}

		CreateMultiplayerRace(tier, basicRefTime, multiOp, raceData);
	}

	/// <summary>
	/// Same pattern as ModifiedRaceGo, using the master group and the MasterRace times.
	/// </summary>
	void MasterRaceGo(RaceData raceData)
	{
		int tier = raceData.Tier;
		bool isHalfMile = false;

		var modifiedGroup = RaceManager.Instance.GetTierData(tier).masterRaceGroup;
		var progression = modifiedGroup.CurrentStep;

		var posModifier = startPos[tier] + progression;

		var currentStep = progression;
		var tt = timeSource[tier - 1].raceTimes[(int)TimeSource.MultiplayerRaceTime.RaceMode.MasterRace];
		var basicRefTime = tt.targetTimes[currentStep];

		Opponent multiOp = null;

		if (!Application.isEditor)
		{
			multiOp = MultiplayerPlayerData.OpponentFromScorePosition(posModifier, GetLeaderboardIdForTier(tier, isHalfMile));
		}

		if (multiOp != null)
		{

		}

		CreateMultiplayerRace(tier, basicRefTime, multiOp, raceData);
	}

	/// <summary>
	/// Tiers outside 1..5 fall back to the tier 1 quarter-mile leaderboard.
	/// </summary>
	static LeaderboardID GetLeaderboardIdForTier(int tier, bool isHalfMile)
	{
		LeaderboardID lbId = LeaderboardID.Tier_1_BestTimeQuarterMile;
		switch (tier)
		{
			case 1:
				lbId = (isHalfMile == false) ? LeaderboardID.Tier_1_BestTimeQuarterMile : LeaderboardID.Tier_1_BestTimeHalfMile;
				break;
			case 2:
				lbId = (isHalfMile == false) ? LeaderboardID.Tier_2_BestTimeQuarterMile : LeaderboardID.Tier_2_BestTimeHalfMile;
				break;
			case 3:
				lbId = (isHalfMile == false) ? LeaderboardID.Tier_3_BestTimeQuarterMile : LeaderboardID.Tier_3_BestTimeHalfMile;
				break;
			case 4:
				lbId = (isHalfMile == false) ? LeaderboardID.Tier_4_BestTimeQuarterMile : LeaderboardID.Tier_4_BestTimeHalfMile;
				break;
			case 5:
				lbId = (isHalfMile == false) ? LeaderboardID.Tier_5_BestTimeQuarterMile : LeaderboardID.Tier_5_BestTimeHalfMile;
				break;
		}

		return lbId;
	}

	/// <summary>
	/// Clears nextUsedOpponent first so callers can tell afterwards whether an opponent was found.
	/// Each branch works on raceData.Clone(). It returns true for the five supported variants even
	/// when no opponent was found and no race started.
	/// </summary>
	public static bool GoRaceMultiplayer(RaceData raceData)
	{
		nextUsedOpponent = null;
		switch (raceData.Variant)
		{
			case RaceVariant.Influence:
				{
					var cloned_raceData = raceData.Clone();
					instance.InfluenceGoRace(cloned_raceData);
					break;
				}

			case RaceVariant.Zone:
				{
					var cloned_raceDaat = raceData.Clone();
					var op = raceData.GetOpponent();
					cloned_raceDaat.opponent = op;

					instance.StreetGoRace(cloned_raceDaat);
					break;
				}

			case RaceVariant.Modified:
				{
					var cloned_raceData = raceData.Clone();
					instance.ModifiedRaceGo(cloned_raceData);
					break;
				}

			case RaceVariant.Limited:
				{
					var cloned_raceData = raceData.Clone();
					instance.LimitedGoRace(cloned_raceData);
					break;
				}

			case RaceVariant.Master:
				{
					var cloned_raceData = raceData.Clone();
					instance.MasterRaceGo(cloned_raceData);
					break;
				}

			default:
				{
					return false;
				}
		}

		return true;
	}

	void DebugLoadLeaderboards()
	{
		StartCoroutine(DebugLoadLd());
	}

	/// <summary>
	/// After 10 seconds, every 10 seconds advances loadedLeaderboards and has that tier's map items
	/// recheck their status.
	/// </summary>
	IEnumerator DebugLoadLd()
	{
		yield return new WaitForSeconds(10);
		while (loadedLeaderboards <= 5)
		{
			loadedLeaderboards++;

			var raceItems = MenuControl.instance.mapPane.tiers[loadedLeaderboards - 1].itemsAnchor.GetComponentsInChildren<RaceMapItem>();

			foreach (RaceMapItem ri in raceItems)
			{
				ri.CheckMultiplayerLoadStatus(loadedLeaderboards);
			}

			yield return new WaitForSeconds(10);
		}
	}

	/// <summary>
	/// On resume, if the player has not declined and multiplayer is usable, retries the switch
	/// back.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false && DeclinedMultiplayer == false)
		{
			if (CanUseMultiplayer() == true)
			{
				SwitchBackToMultiplayer();
			}
		}
	}

	/// <summary>
	/// Fills 24 opponent slots per unlocked tier from that tier's quarter-mile leaderboard. tier is
	/// read once as the loop limit, and i runs from 1 to tier. Tier 1 uses random positions from
	/// GetRandomNumberTest; higher tiers use position j directly.
	/// </summary>
	public void SetRankingOpponents()
	{
		var opponentCount = 24;

		if (MultiplayerPlayerData.rankingOpponents != null && MultiplayerPlayerData.rankingOpponents.Length > 0)
		{
			for (int tier = RaceManager.Instance.ClampedUnlockedTier, i = 1; i <= tier; i++)
			{
				var tempStartPos = (i == 1);
				for (int j = 0; j < opponentCount; j++)
				{
					var posModifier = tempStartPos ? GetRandomNumberTest() : j;
					MultiplayerPlayerData.rankingOpponents[i, j] = MultiplayerPlayerData.
						OpponentFromScorePosition(posModifier, GetLeaderboardIdForTier(i, false), true);
				}
			}
		}
	}

	/// <summary>
	/// Uses the rankingRacePos field, so its draws persist across calls. Each run of ten draws is a
	/// permutation of 0..9 before the list resets; 24 draws give 10, 10, then 4 distinct values.
	/// </summary>
	int GetRandomNumberTest()
	{
		var interval = 10;
		if (rankingRacePos == null || rankingRacePos.Count >= interval) { rankingRacePos = new List<int>(); }

		int rndNum;
		do
		{
			rndNum = UnityEngine.Random.Range(0, interval);
		}
		while (rankingRacePos.Count >= interval || rankingRacePos.Contains(rndNum));

		rankingRacePos.Add(rndNum);
		return rndNum;
	}
}
