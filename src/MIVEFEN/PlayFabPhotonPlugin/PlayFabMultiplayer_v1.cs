/*
 * Wraps server-side cloud script calls for a multiplayer feature: Facebook profile data, per-tier
 * scores, power and game data, player lists by power range, and current and previous leaderboards.
 * Each public call checks access with PlayFabHelper.CheckAccess, then runs a named script through
 * ExecuteCloudScript, passing an object array as customData that the matching success and fail
 * handlers unpack by its length. Score and power-and-game updates are queued per PlayFab id in two
 * static dictionaries mirrored to PlayerPrefs. While a send fails or access is missing they are
 * retried every 3 seconds by coroutines on PlayFabController, until a success handler removes the
 * queued entry. The previous-leaderboard path chains a cloud script, a PHP archive request, a
 * download of the archive file and a second cloud script, and caches the result in PlayerPrefs per
 * iteration and player.
 */
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.LitJson;
using UnityEngine;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static class PlayFabMultiplayer_v1
    {
        #region Fields
        /// <summary>
        /// Key of the cached previous leaderboard; unlike the two keys below it is stored with
        /// PlayFabHelper.prefixPlayerPref in front.
        /// </summary>
        private static readonly string previousLeaderboardKey = "previousLeaderboard";
        private static readonly string gameDataToSendKey = "gameDataToSend";
        private static readonly string scoreDataToSendKey = "scoreDataToSend";

        /// <summary>
        /// Pending power-and-game data keyed by PlayFab id. There is at most one entry per player,
        /// and a newer value replaces the older one. The whole dictionary is written to PlayerPrefs
        /// after every change and read back by Restore.
        /// </summary>
        private static Dictionary<string, GameData> gameDataToSend = new Dictionary<string, GameData>();
        /// <summary>
        /// Pending scores keyed by PlayFab id. A list may hold equal entries, and each success
        /// removes only one entry whose score and tier both match.
        /// </summary>
        private static Dictionary<string, List<ScoreData>> scoreDataToSend = new Dictionary<string, List<ScoreData>>();

        /// <summary>
        /// Null when the current player has nothing pending. Because GameData is read through a
        /// nullable value type, callers get a copy, not the stored entry.
        /// </summary>
        private static GameData? GameDataToSend
        {
            get
            {
                return gameDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId) ? (GameData?)gameDataToSend[PlayFabAuthentication.PlayFabId] : null;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, or null when the current player has no
        /// entry.
        /// </summary>
        private static List<ScoreData> ScoreDataToSend
        {
            get
            {
                return scoreDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId) ? scoreDataToSend[PlayFabAuthentication.PlayFabId] : null;
            }
        }

        /// <summary>
        /// Null when no version is registered for this script type; the result is passed to every
        /// ExecuteCloudScript call in this class.
        /// </summary>
        private static int? CloudScriptVersion
        {
            get
            {
                return PlayFabHelper.cloudScriptVersions.ContainsKey(ScriptType.PlayFabMultiplayer_v1) ? (int?)PlayFabHelper.cloudScriptVersions[ScriptType.PlayFabMultiplayer_v1] : null;
            }
        }
        #endregion

        #region Log
        /// <summary>
        /// Tags each message with this script type so PlayFabHelper can tell its source.
        /// </summary>
        private static void Log(string text)
        {
            PlayFabHelper.Log(text, ScriptType.PlayFabMultiplayer_v1);
        }
        #endregion

        #region Game data to send
        /// <summary>
        /// A non-null argument inserts or overwrites the current player's entry, and null removes
        /// it. The dictionary is persisted on every call, even when null finds no entry and nothing
        /// changes.
        /// </summary>
        private static void UpdateGameDataToSend(GameData? gameData)
        {
            Log(string.Format("UpdateGameDataToSend: gameData - {0}", gameData == null ? "null" : JsonMapper.ToJson(gameData.Value)));

            if (gameData != null)
            {
                if (gameDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId))
                {
                    gameDataToSend[PlayFabAuthentication.PlayFabId] = gameData.Value;
                }
                else
                {
                    gameDataToSend.Add(PlayFabAuthentication.PlayFabId, gameData.Value);
                }
            }
            else if (gameDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId))
            {
                gameDataToSend.Remove(PlayFabAuthentication.PlayFabId);
            }
            // Serializes the entries of every player, not only the current one, so entries of
            // other players survive on disk.
            PlayerPrefs.SetString(gameDataToSendKey, JsonMapper.ToJson(gameDataToSend));
        }
        #endregion

        #region Score data to send
        /// <summary>
        /// Appends without checking for duplicates, so two calls with score 10 and tier 1 leave two
        /// entries, and each one needs its own successful send before it disappears.
        /// </summary>
        private static void AddScoreData(ScoreData scoreData, string playfabId)
        {
            Log(string.Format("AddScoreData: scoreData - {0}, playfabId - {1}", JsonMapper.ToJson(scoreData), playfabId));

            if (!scoreDataToSend.ContainsKey(playfabId))
            {
                scoreDataToSend.Add(playfabId, new List<ScoreData> ());
            }
            scoreDataToSend[playfabId].Add(scoreData);

            PlayerPrefs.SetString(scoreDataToSendKey, JsonMapper.ToJson(scoreDataToSend));
        }
        /// <summary>
        /// Removes only the first entry that matches both fields. The list stays in the dictionary
        /// even when it becomes empty. PlayerPrefs is rewritten only when the player id exists as a
        /// key.
        /// </summary>
        private static void RemoveScoreData(ScoreData scoreData, string playfabId)
        {
            Log(string.Format("RemoveScoreData: scoreData - {0}, playfabId - {1}", JsonMapper.ToJson(scoreData), playfabId));

            if (scoreDataToSend.ContainsKey(playfabId))
            {
                // Entries are matched by value because a score carries no identity; entries with
                // equal score and tier are interchangeable.
                int index = scoreDataToSend[playfabId].FindIndex(x => x.score == scoreData.score && x.tier == scoreData.tier);
                if (index >= 0)
                {
                    scoreDataToSend[playfabId].RemoveAt(index);
                }

                PlayerPrefs.SetString(scoreDataToSendKey, JsonMapper.ToJson(scoreDataToSend));
            }
        }
        #endregion

        #region Restore
        /// <summary>
        /// Must run after PlayFabAuthentication.PlayFabId is set, because only that player's
        /// pending data is resent; queues of other players are loaded but left untouched.
        /// </summary>
        public static void Restore()
        {
            Log("Restore");

            // An absent key reads as an empty string; the null check below gives an empty
            // dictionary whenever the parse yields null.
            gameDataToSend = JsonMapper.ToObject<Dictionary<string, GameData>>(PlayerPrefs.GetString(gameDataToSendKey, string.Empty));
            if (gameDataToSend == null)
            {
                gameDataToSend = new Dictionary<string, GameData>();
            }

            scoreDataToSend = JsonMapper.ToObject<Dictionary<string, List<ScoreData>>>(PlayerPrefs.GetString(scoreDataToSendKey, string.Empty));
            if (scoreDataToSend == null)
            {
                scoreDataToSend = new Dictionary<string, List<ScoreData>>();
            }

            // Resends through UpdatePower(int, string), which stores the same value again and
            // keeps retrying until the server accepts it.
            if (gameDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId))
            {
                UpdatePower(gameDataToSend[PlayFabAuthentication.PlayFabId].power, gameDataToSend[PlayFabAuthentication.PlayFabId].game);
            }

            // Pending scores are merged per tier before they are resent, so a backlog becomes one
            // request per tier.
            if (scoreDataToSend.ContainsKey(PlayFabAuthentication.PlayFabId))
            {
                var list = new List<ScoreData>();
                var temp = scoreDataToSend[PlayFabAuthentication.PlayFabId];

                // Groups by tier in the order tiers first appear, summing their scores. Example:
                // [(10, t1), (5, t2), (7, t1)] gives [(17, t1), (5, t2)]. temp is the stored list
                // itself, so the RemoveAll calls empty it in place.
                while (temp.Count > 0)
                {
                    int tier = temp[0].tier;
                    var sameTierList = temp.FindAll(x => x.tier == tier);
                    var score = new ScoreData() { tier = tier };
                    for (int i = 0; i < sameTierList.Count; i++)
                    {
                        score.score += sameTierList[i].score;
                    }
                    list.Add(score);
                    temp.RemoveAll(x => x.tier == tier);
                }

                // The player's key is dropped before resending. Each UpdateScore call then re-adds
                // its merged total to a fresh list through AddScoreData and persists it.
                if (list.Count > 0)
                {
                    scoreDataToSend.Remove(PlayFabAuthentication.PlayFabId);
                    for (int i = 0; i < list.Count; i++)
                    {
                        UpdateScore(list[i].score, list[i].tier);
                    }
                }
            }
        }
        #endregion

        #region Facebook
        /// <summary>
        /// Sends the id and name once, with no queue or retry. Without access the fail callback
        /// runs at once with an empty message. Otherwise both callbacks travel in customData as
        /// [OnSuccess, OnFail] and are invoked from the handlers below.
        /// </summary>
        public static void UpdateFacebookData(string facebookId, string facebookName, EmptyResult OnSuccess, Error OnFail)
        {
            Log(string.Format("UpdateFacebookData: facebookId - {0}, facebookName - {1}", facebookId, facebookName));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("UpdateFacebookData", new Dictionary<string, object>()
                {
                    {"FacebookId", facebookId},
                    {"FacebookName", facebookName}
                }, UpdateFacebookDataSuccess,
                UpdateFacebookDataFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        /// <summary>
        /// Calls back only when customData is a two-element array; index 0 holds the success
        /// callback, matching the order set in UpdateFacebookData.
        /// </summary>
        private static void UpdateFacebookDataSuccess(object value, object customData)
        {
            Log("UpdateFacebookDataSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onSuccess = (EmptyResult)parameters[0];
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
        }
        /// <summary>
        /// Index 1 holds the fail callback; the script's error type and message are passed through
        /// unchanged.
        /// </summary>
        private static void UpdateFacebookDataFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("UpdateFacebookDataFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }

        /// <summary>
        /// Takes no script arguments; the result is parsed in GetFacebookDataSuccess.
        /// </summary>
        public static void GetFacebookData(UserFacebookInfoResult OnSuccess, Error OnFail)
        {
            Log("GetFacebookData");

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetFacebookData", new Dictionary<string, object>(),
                    GetFacebookDataSuccess,
                    GetFacebookDataFail,
                    new object[] { OnSuccess, OnFail },
                    CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetFacebookDataSuccess(object value, object customData)
        {
            Log("GetFacebookDataSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                // A null reply gives the callback null rather than an error; any other reply is
                // parsed as JSON into UserFacebookInfo.
                var facebookInfo = value == null ? null : JsonMapper.ToObject<UserFacebookInfo>(value.ToString());
                var onSuccess = (UserFacebookInfoResult)parameters[0];
                if (onSuccess != null)
                {
                    onSuccess(facebookInfo);
                }
            }
        }
        private static void GetFacebookDataFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetFacebookDataFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }
        #endregion

        #region Score
        /// <summary>
        /// The score is queued and persisted before the access check, so it is kept even if it is
        /// never sent now. Without access, a retry is scheduled for 3 seconds later instead of
        /// reporting an error. The caller gets no callback either way.
        /// </summary>
        public static void UpdateScore(int score, int tier)
        {
            Log(string.Format("UpdateScore: score - {0}, tier - {1}", score, tier));

            AddScoreData(new ScoreData() { score = score, tier = tier }, PlayFabAuthentication.PlayFabId);

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                // customData carries the score, the tier and the id at call time, so a reply that
                // arrives after a player switch is applied to the queue of the player who sent it.
                PlayFabHelper.ExecuteCloudScript("UpdateScore", new Dictionary<string, object>()
            {
                {"Score", score},
                {"Tier", tier}
            }, UpdateScoreSuccess,
                UpdateScoreFail,
                new object[] { score, tier, PlayFabAuthentication.PlayFabId },
                CloudScriptVersion);
            }
            else
            {
                PlayFabHelper.PlayFabController.StartCoroutine(UpdateScoreAfterTime(new ScoreData() { score = score, tier = tier }, PlayFabAuthentication.PlayFabId, 3.0f));
            }
        }
        /// <summary>
        /// Waits the given number of seconds and then hands over to UpdateScoreAgain; the log label
        /// does not match the method name.
        /// </summary>
        private static IEnumerator UpdateScoreAfterTime(ScoreData scoreData, string playfabId, float time)
        {
            Log(string.Format("UpdateUpdateScoreTime: scoreData - {0}, playfabId - {1}, time - {2}", JsonUtility.ToJson(scoreData), playfabId, time));

            yield return new WaitForSeconds(time);
            UpdateScoreAgain(scoreData, playfabId);
        }
        /// <summary>
        /// Resends only while the same player is signed in and an equal score and tier are still
        /// queued; otherwise the retry ends silently, for example after an earlier success removed
        /// the entry. It neither re-adds the score nor checks access: a failure comes back through
        /// UpdateScoreFail, which schedules the next retry.
        /// </summary>
        private static void UpdateScoreAgain(ScoreData scoreData, string playfabId)
        {
            Log(string.Format("UpdateScoreAgain: scoreData - {0}, playfabId - {1}", JsonUtility.ToJson(scoreData), playfabId));

            if (playfabId == PlayFabAuthentication.PlayFabId && ScoreDataToSend != null && ScoreDataToSend.FindIndex(x => x.score == scoreData.score && x.tier == scoreData.tier) >= 0)
            {
                PlayFabHelper.ExecuteCloudScript("UpdateScore", new Dictionary<string, object>()
            {
                {"Score", scoreData.score},
                {"Tier", scoreData.tier}
            }, UpdateScoreSuccess,
                UpdateScoreFail,
                new object[] { scoreData.score, scoreData.tier, playfabId },
                CloudScriptVersion);
            }
        }
        /// <summary>
        /// Removes one matching entry from the queue of the id carried in customData, which may
        /// differ from the player now signed in.
        /// </summary>
        private static void UpdateScoreSuccess(object value, object customData)
        {
            Log("UpdateScoreSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 3)
            {
                var score = (int)parameters[0];
                var tier = (int)parameters[1];
                var playfabId = (string)parameters[2];

                RemoveScoreData(new ScoreData() { score = score, tier = tier }, playfabId);
            }
        }
        /// <summary>
        /// Every failure schedules another attempt 3 seconds later, so the loop runs until a send
        /// succeeds or UpdateScoreAgain no longer finds the entry.
        /// </summary>
        private static void UpdateScoreFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("UpdateScoreFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 3)
            {
                var score = (int)parameters[0];
                var tier = (int)parameters[1];
                var playfabId = (string)parameters[2];

                PlayFabHelper.PlayFabController.StartCoroutine(UpdateScoreAfterTime(new ScoreData() { score = score, tier = tier }, playfabId, 3.0f));
            }
        }
        #endregion

        #region Power
        /// <summary>
        /// Unlike the (power, game) overload, this one neither queues nor retries; failures go
        /// straight to OnFail.
        /// </summary>
        public static void UpdatePower(int power, EmptyResult OnSuccess, Error OnFail)
        {
            Log(string.Format("UpdatePower: power - {0}", power));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("UpdatePower", new Dictionary<string, object>()
                {
                    {"Power", power}
                }, UpdatePowerSuccess,
                    UpdatePowerFail,
                    new object[] { OnSuccess, OnFail },
                    CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void UpdatePowerSuccess(object value, object customData)
        {
            Log("UpdatePowerSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onSuccess = (EmptyResult)parameters[0];
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
        }
        private static void UpdatePowerFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("UpdatePowerFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }
        #endregion

        #region PowerAndGame
        /// <summary>
        /// Stores (power, game) as the only pending data for the current player, replacing any
        /// earlier value, and then sends it. Without access, a retry of the stored value is
        /// scheduled for 3 seconds later.
        /// </summary>
        public static void UpdatePower(int power, string game)
        {
            Log(string.Format("UpdatePower: power - {0}, game - {1}", power, game));

            UpdateGameDataToSend(new GameData() { game = game, power = power });

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                // The first customData element is the value just stored in the boxed nullable
                // form; the success and fail handlers unbox it to GameData.
                PlayFabHelper.ExecuteCloudScript("UpdatePowerAndGame", new Dictionary<string, object>()
                {
                    {"Power", power}, { "Game", game}
                }, UpdatePowerAndGameSuccess,
                UpdatePowerAndGameFail,
                new object[] { GameDataToSend, PlayFabAuthentication.PlayFabId },
                CloudScriptVersion);
            }
            else if (GameDataToSend != null)
            {
                PlayFabHelper.PlayFabController.StartCoroutine(UpdatePowerAfterTime(GameDataToSend.Value, PlayFabAuthentication.PlayFabId, 3.0f));
            }
        }
        private static IEnumerator UpdatePowerAfterTime(GameData gameData, string playfabId, float time)
        {
            Log(string.Format("UpdatePowerAfterTime: gameData - {0}, playfabId - {1}, time - {2}", JsonUtility.ToJson(gameData), playfabId, time));

            yield return new WaitForSeconds(time);
            UpdatePowerAgain(gameData, playfabId);
        }
        /// <summary>
        /// Resends only while the pending entry still equals this data in both fields. A later
        /// UpdatePower call with a different power or game ends this retry chain, because that
        /// newer call sends its own request. The resend goes through UpdatePower, which stores the
        /// value again and rechecks access.
        /// </summary>
        private static void UpdatePowerAgain(GameData gameData, string playfabId)
        {
            Log(string.Format("UpdatePowerAgain: gameData - {0}, playfabId - {1}", JsonUtility.ToJson(gameData), playfabId));

            if (playfabId == PlayFabAuthentication.PlayFabId)
            {
                if (GameDataToSend != null)
                {
                    if (gameData.game == GameDataToSend.Value.game)
                    {
                        if (gameData.power == GameDataToSend.Value.power)
                        {
                            UpdatePower(gameData.power, gameData.game);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the pending entry only if it has not changed since this request was made.
        /// Example: (5, "a") is sent, then (6, "a") is stored; the first success sees power 6
        /// against 5 and keeps the newer entry for its own request.
        /// </summary>
        private static void UpdatePowerAndGameSuccess(object value, object customData)
        {
            Log("UpdatePowerAndGameSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                // The unboxed value is the data this request sent, which is compared with what is
                // pending now.
                var gameData = (GameData)parameters[0];
                var playfabId = (string)parameters[1];

                if (playfabId == PlayFabAuthentication.PlayFabId)
                {
                    if (GameDataToSend != null)
                    {
                        if (gameData.game == GameDataToSend.Value.game)
                        {
                            if (gameData.power == GameDataToSend.Value.power)
                            {
                                UpdateGameDataToSend(null);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every failure restarts the 3-second retry with the data from this request;
        /// UpdatePowerAgain drops it if newer data has been stored meanwhile.
        /// </summary>
        private static void UpdatePowerAndGameFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("UpdatePowerAndGameFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var gameData = (GameData)parameters[0];
                var playfabId = (string)parameters[1];

                PlayFabHelper.PlayFabController.StartCoroutine(UpdatePowerAfterTime(gameData, playfabId, 3.0f));
            }
        }
        #endregion

        #region Game
        /// <summary>
        /// The game string goes to the script under the name GameJson; there is no queue or retry.
        /// </summary>
        public static void UpdateGame(string game, EmptyResult OnSuccess, Error OnFail)
        {
            Log(string.Format("UpdateGame: game - {0}", game));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("UpdateGame", new Dictionary<string, object>()
                {
                    {"GameJson", game}
                }, UpdateGameSuccess,
                    UpdateGameFail,
                    new object[] { OnSuccess, OnFail },
                    CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void UpdateGameSuccess(object value, object customData)
        {
            Log("UpdateGameSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onSuccess = (EmptyResult)parameters[0];
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
        }
        private static void UpdateGameFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("UpdateGameFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }

        /// <summary>
        /// Fetches the stored game of the given player id; the text is handed back unparsed.
        /// </summary>
        public static void GetGame(string playerId, StringResult OnSuccess, Error OnFail)
        {
            Log(string.Format("GetGame: playerId - {0}", playerId));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetGame", new Dictionary<string, object>()
                {
                    {"PlayerId", playerId}
                },
                GetGameSuccess,
                GetGameFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetGameSuccess(object value, object customData)
        {
            Log("GetGameSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                // A null reply means the script found nothing for that id. It is reported through
                // the fail callback as WrongUserId, not as a success.
                if (value != null)
                {
                    var onSuccess = (StringResult)parameters[0];
                    if (onSuccess != null)
                    {
                        onSuccess(value.ToString());
                    }
                }
                else
                {
                    var onfail = (Error)parameters[1];
                    if (onfail != null)
                    {
                        onfail(ErrorType.WrongUserId, string.Empty);
                    }
                }
            }
        }
        private static void GetGameFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetGameFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }
        #endregion

        #region Leaderboard
        /// <summary>
        /// Sends two power ranges, each with its own count, in one request; the reply is parsed as
        /// a JSON list of PlayerGameData.
        /// </summary>
        public static void GetPlayers(int powerMin1, int powerMax1, int count1, int powerMin2, int powerMax2, int count2, PlayerGameDataListResult OnSuccess, Error OnFail)
        {
            Log(string.Format("GetPlayers: powerMin1 - {0}, powerMax1 - {1}, count1 - {2}, powerMin2 - {3}, powerMax2 - {4}, count2 - {5}", powerMin1, powerMax1, count1, powerMin2, powerMax2, count2));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetPlayers", new Dictionary<string, object>()
                {
                    {"PowerMin1", powerMin1}, {"PowerMax1", powerMax1}, {"Count1", count1},
                    {"PowerMin2", powerMin2}, {"PowerMax2", powerMax2}, {"Count2", count2}
                },
                GetPlayerSuccess,
                GetPlayersFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetPlayerSuccess(object value, object customData)
        {
            Log("GetPlayerSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                // The reply text must be a JSON array of PlayerGameData.
                var playerGameDataList = JsonMapper.ToObject<List<PlayerGameData>>(value.ToString());
                var onSuccess = (PlayerGameDataListResult)parameters[0];
                if (onSuccess != null)
                {
                    onSuccess(playerGameDataList);
                }
            }
        }
        private static void GetPlayersFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetPlayersFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }

        /// <summary>
        /// The tier and resettable flag go to the script unchanged; the reply is parsed as a JSON
        /// list of PlayerLeaderboardData.
        /// </summary>
        public static void GetLeaderboad(int tier, bool resettable, PlayerLeaderboardDataListResult OnSuccess, Error OnFail)
        {
            Log(string.Format("GetLeaderboad: tier - {0}, resettable - {1}", tier, resettable));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetLeaderboad", new Dictionary<string, object>()
                {
                    {"Tier", tier}, {"Resettable", resettable}
                },
                GetLeaderboadSuccess,
                GetLeaderboadFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetLeaderboadSuccess(object value, object customData)
        {
            Log("GetLeaderboadSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var playerLeaderboardDataList = JsonMapper.ToObject<List<PlayerLeaderboardData>>(value.ToString());

                parameters = (object[])customData;
                if (parameters != null && parameters.Length == 2)
                {
                    var onSuccess = (PlayerLeaderboardDataListResult)parameters[0];
                    if (onSuccess != null)
                    {
                        onSuccess(playerLeaderboardDataList);
                    }
                }
            }
        }
        private static void GetLeaderboadFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetLeaderboadFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }
        #endregion

        #region Previous leaderbaord
        /// <summary>
        /// Asks for the player's score in the previous iteration of the given tier.
        /// </summary>
        public static void GetPreviousScore(int tier, IntResult OnSuccess, Error OnFail)
        {
            Log(string.Format("GetPreviousScore: tier - {0}", tier));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetPreviousScore", new Dictionary<string, object>()
                {
                    {"Tier", tier}
                },
                GetPreviousScoreSuccess,
                GetPreviousScoreFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetPreviousScoreSuccess(object value, object customData)
        {
            Log("GetPreviousScoreSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onSuccess = (IntResult)parameters[0];
                if (onSuccess != null)
                {
                    // The reply text must be an integer, because it is parsed with int.Parse
                    // before the callback runs.
                    int sreult = int.Parse(value.ToString());
                    onSuccess(sreult);
                }
            }
        }
        private static void GetPreviousScoreFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetPreviousScoreFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }

        /// <summary>
        /// Starts a chain. GetPreviousStatisticData returns the statistic name, the iteration and
        /// the player's value. The PHP ArchiveLeaderboards action returns archive URLs, and the
        /// file is either taken from cache or downloaded. GetPlayersLeaderboardData then fills in
        /// player data before OnSuccess is called.
        /// </summary>
        public static void GetPreviousLeaderboad(int tier, PlayerLeaderboardDataListResult OnSuccess, Error OnFail)
        {
            Log(string.Format("GetPreviousLeaderboad: tier - {0}", tier));

            var errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetPreviousStatisticData", new Dictionary<string, object>()
                {
                    {"Tier", tier}
                },
                GetPreviousStatisticDataSuccess,
                GetPreviousStatisticDataFail,
                new object[] { OnSuccess, OnFail },
                CloudScriptVersion);
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail(errorType, string.Empty);
                }
            }
        }
        private static void GetPreviousStatisticDataSuccess(object value, object customData)
        {
            Log("GetPreviousStatisticDataSuccess");

            // The reply is parsed as StatisticData: a statistic name, an iteration number and the
            // player's nullable score.
            var statisticData = JsonMapper.ToObject<StatisticData>(value.ToString());

            // An empty statistic name means no previous iteration exists and is reported as
            // IterationNotFound.
            if (!string.IsNullOrEmpty(statisticData.statistic))
            {
                // customData becomes nested as [value, [OnSuccess, OnFail]]; GetPlayersPhpRsult
                // unpacks the outer array and passes the inner one on.
                PlayFabHelper.RunPhpScript(PhpActionType.ArchiveLeaderboards, statisticData.statistic, statisticData.iteration.ToString(), GetPlayersPhpRsult, new object[] { statisticData.value, customData });
            }
            else
            {
                var parameters = (object[])customData;
                if (parameters != null && parameters.Length == 2)
                {
                    var onFail = (Error)parameters[1];
                    if (onFail != null)
                    {
                        onFail(ErrorType.IterationNotFound, string.Empty);
                    }
                }
            }
        }
        private static void GetPreviousStatisticDataFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetPreviousStatisticDataFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var onFail = (Error)parameters[1];
                if (onFail != null)
                {
                    onFail(errorType, msg);
                }
            }
        }

        /// <summary>
        /// Decides whether the previous leaderboard can be taken from PlayerPrefs or must be
        /// downloaded, based on the first archive URL returned by the PHP script.
        /// </summary>
        private static void GetPlayersPhpRsult(PhpResult phpResult, object customData)
        {
            Log(string.Format("GetPlayersPhpRsult - {0}", phpResult.resultType.ToString()));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                // The player's score in the previous iteration, or null. Null is turned into -1
                // below, which GetArchivePlayersFromUrl treats as having no score.
                var value = (int?)parameters[0];
                var data = (object[])parameters[1];
                switch (phpResult.resultType)
                {
                    case PhpResultType.Success:
                        {
                            // The PHP reply is parsed with JsonUtility into ArchiveUrls; only the
                            // entry at index 0 is used below.
                            var archiveUrls = JsonUtility.FromJson<ArchiveUrls>(phpResult.data);
                            if (archiveUrls.urls.Length > 0)
                            {
                                // The cache is reused only when it matches both the iteration of
                                // the first URL and the current player; any mismatch or an empty
                                // cache leads to a download.
                                var json = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + previousLeaderboardKey);
                                if (!string.IsNullOrEmpty(json))
                                {
                                    var previousLeaderboard = JsonMapper.ToObject<PreviousLeaderboard>(json);
                                    if (previousLeaderboard.iteration == archiveUrls.urls[0].iteration && previousLeaderboard.playfabId == PlayFabAuthentication.PlayFabId)
                                    {
                                        var onSuccess = (PlayerLeaderboardDataListResult)data[0];
                                        if (onSuccess != null)
                                        {
                                            onSuccess(previousLeaderboard.players);
                                        }
                                    }
                                    else
                                    {
                                        PlayFabHelper.PlayFabController.StartCoroutine(GetArchivePlayersFromUrl(value == null ? -1 : value.Value, archiveUrls, data));
                                    }
                                }
                                else
                                {
                                    PlayFabHelper.PlayFabController.StartCoroutine(GetArchivePlayersFromUrl(value == null ? -1 : value.Value, archiveUrls, data));
                                }
                            }
                            else
                            {
                                // An empty URL list is reported as PreviousIterationDoesntExist.
                                var onFail = (Error)data[1];
                                if (onFail != null)
                                {
                                    onFail(ErrorType.PreviousIterationDoesntExist, string.Empty);
                                }
                            }
                        }
                        break;

                    // Any PHP result other than Success is reported as PhpScript, with the result
                    // type and any data text as the message.
                    default:
                        {
                            if (data != null && data.Length == 2)
                            {
                                var onFail = (Error)data[1];
                                if (onFail != null)
                                {
                                    onFail(ErrorType.PhpScript, phpResult.resultType.ToString() + (string.IsNullOrEmpty(phpResult.data) ? string.Empty : ", " + phpResult.data));
                                }
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Downloads the first archive URL and parses its lines. It picks a window of rows around
        /// the player's score, or the top ten, and sends them to GetPlayersLeaderboardData. Every
        /// outcome ends in one of the caller's callbacks or in that request.
        /// </summary>
        private static IEnumerator GetArchivePlayersFromUrl(int value, ArchiveUrls archiveUrls, object customData)
        {
            if (archiveUrls.urls.Length > 0)
            {
                Log(string.Format("Get users from archive url: iteration - {0}", archiveUrls.urls[0].iteration));

                var www = new WWW(archiveUrls.urls[0].url);
                // Polls once per frame until the download finishes or reports an error.
                while (!www.isDone && string.IsNullOrEmpty(www.error))
                {
                    yield return null;
                }
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    var archivePlayers = GetArchivePlayers(www);
                    if (archivePlayers != null)
                    {
                        var leaderboardDatas = new List<PlayerLeaderboardData> ();
                        // With a positive score, more than 10 rows and the row at index 6 above
                        // the player's score, a 7-row window around the player is chosen.
                        // Otherwise the first 10 rows are used. A value of -1 always takes the top
                        // ten.
                        if (value > 0)
                        {
                            if (archivePlayers.Value.players.Length > 10 && archivePlayers.Value.players[6].Value > value)
                            {
                                // Uses the descending comparer, so the rows are expected in
                                // descending order of Value; a negative result is complemented
                                // below into the insertion point.
                                int index = Array.BinarySearch(archivePlayers.Value.players,
                                    new ArchivePlayer()
                                    {
                                        Value = value
                                    },
                                    new ArchivePlayerComparer());
                                if (index < 0)
                                {
                                    index = ~index;
                                }

                                // Because the row at index 6 is above the player's score, the
                                // index found here is at least 7. The window normally starts 3
                                // rows earlier: length 100 and index 50 give rows 47 to 53. Near
                                // the end it starts at length minus 7: length 20 and index 18 give
                                // 18 - (7 + 18 - 20) = 13, which covers rows 13 to 19.
                                if (archivePlayers.Value.players.Length - 3 > index)
                                {
                                    index = index - 3;
                                }
                                else
                                {
                                    index = index - (7 + index - archivePlayers.Value.players.Length);
                                }

                                leaderboardDatas.AddRange(GetPlayers(index, 7, value, archivePlayers.Value));
                            }
                            else
                            {
                                leaderboardDatas.AddRange(GetPlayers(0, 10, value, archivePlayers.Value));
                            }
                        }
                        else
                        {
                            leaderboardDatas.AddRange(GetPlayers(0, 10, value, archivePlayers.Value));
                        }

                        // The chosen rows are sent as JSON. customData becomes [iteration,
                        // [OnSuccess, OnFail]] so the success handler can cache by iteration.
                        PlayFabHelper.ExecuteCloudScript("GetPlayersLeaderboardData", new Dictionary<string, object>()
                        {
                            { "Players", JsonMapper.ToJson(leaderboardDatas)}
                        }, GetPreviousLeaderboadSuccess,
                        GetPreviousLeaderboadFail,
                        new object[] { archiveUrls.urls[0].iteration, customData },
                        CloudScriptVersion);
                    }
                    else
                    {
                        // Empty download text gives an empty list through the success callback,
                        // not an error.
                        var parameters = (object[])customData;
                        if (parameters != null && parameters.Length == 2)
                        {
                            var onSuccess = (PlayerLeaderboardDataListResult)parameters[0];
                            if (onSuccess != null)
                            {
                                onSuccess(new List<PlayerLeaderboardData>());
                            }
                        }
                    }
                }
                else
                {
                    // A download error, or a loop exit while the download is not done, is reported
                    // as Other.
                    var parameters = (object[])customData;
                    if (parameters != null && parameters.Length == 2)
                    {
                        var onFail = (Error)parameters[1];
                        if (onFail != null)
                        {
                            onFail(ErrorType.Other, "www fail");
                        }
                    }
                }
                // Runs after both the success and the error branch, once the download has been
                // handled.
                www.Dispose();
            }
            else
            {
                var parameters = (object[])customData;
                if (parameters != null && parameters.Length == 2)
                {
                    var onFail = (Error)parameters[1];
                    if (onFail != null)
                    {
                        onFail(ErrorType.PhpScript, "no archive iteration");
                    }
                }
            }
        }
        /// <summary>
        /// Copies up to count rows starting at startIndex and numbers positions from startIndex.
        /// The current player is inserted at the first row whose score equals value. If that row
        /// belongs to someone else it is output under the current player's id, and i is stepped
        /// back so the same row is read again and output with its owner one position lower. Later
        /// rows that carry the current player's own id are skipped and do not advance the position.
        /// Example: start 47, matching row 49 owned by someone else gives the current player at 49,
        /// that owner at 50, and so on.
        /// </summary>
        private static List<PlayerLeaderboardData> GetPlayers(int startIndex, int count, int value, ArchivePlayers archivePlayers)
        {
            var leaderboardDatas = new List<PlayerLeaderboardData>();

            bool isFound = false;
            int playerPosition = startIndex;
            for (int i = 0; i < count; i++)
            {
                var index = i + startIndex;
                if (index >= archivePlayers.players.Length)
                {
                    break;
                }

                string playerId = archivePlayers.players[index].PlayerId;
                int score = archivePlayers.players[index].Value;

                if (!isFound && score == value)
                {
                    if (playerId != PlayFabAuthentication.PlayFabId)
                    {
                        playerId = PlayFabAuthentication.PlayFabId;
                        i -= 1;
                    }
                    isFound = true;
                }
                else if (isFound && playerId == PlayFabAuthentication.PlayFabId)
                {
                    continue;
                }

                leaderboardDatas.Add(new PlayerLeaderboardData()
                {
                    position = playerPosition,
                    score = score,
                    playerData = new PlayerData()
                    {
                        playfabId = playerId
                    }
                });
                playerPosition++;
            }

            return leaderboardDatas;
        }
        /// <summary>
        /// Turns line-separated JSON objects into one document. Example: "{a}\r\n{b}\r\n" becomes
        /// {"players":[{a},{b},]}, and removing the last comma gives {"players":[{a},{b}]}. Only
        /// CRLF line breaks are converted.
        /// </summary>
        private static ArchivePlayers? GetArchivePlayers(WWW www)
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                string text = "{\"players\":[" + www.text + "]}";

                text = text.Replace("\r\n", ",");
                int index = text.LastIndexOf(',');
                if (index > 0)
                {
                    text = text.Remove(index, 1);
                }

                var result = JsonUtility.FromJson<ArchivePlayers>(text);

                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Caches the list under the prefixed key together with its iteration and the current
        /// player's id, then calls the caller's OnSuccess; GetPlayersPhpRsult checks that cache on
        /// later calls. The log label says GetLeaderboadSuccess.
        /// </summary>
        private static void GetPreviousLeaderboadSuccess(object value, object customData)
        {
            Log("GetLeaderboadSuccess");

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var iteration = (int)parameters[0];
                var data = (object[])parameters[1];
                var playerLeaderboardDataList = JsonMapper.ToObject<List<PlayerLeaderboardData>>(value.ToString());

                PreviousLeaderboard previousLeaderboard = new PreviousLeaderboard() { iteration = iteration, players = playerLeaderboardDataList, playfabId = PlayFabAuthentication.PlayFabId };
                PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + previousLeaderboardKey, JsonMapper.ToJson(previousLeaderboard));
                if (data != null && data.Length == 2)
                {
                    var onSuccess = (PlayerLeaderboardDataListResult)data[0];
                    if (onSuccess != null)
                    {
                        onSuccess(playerLeaderboardDataList);
                    }
                }
            }
        }
        /// <summary>
        /// customData here is [iteration, [OnSuccess, OnFail]], so the fail callback is taken from
        /// the inner array.
        /// </summary>
        private static void GetPreviousLeaderboadFail(ErrorType errorType, string msg, object customData)
        {
            Log(string.Format("GetLeaderboadFail - {0}{1}", errorType.ToString(), string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            var parameters = (object[])customData;
            if (parameters != null && parameters.Length == 2)
            {
                var data = (object[])parameters[1];
                if (data != null && data.Length == 2)
                {
                    var onFail = (Error)data[1];
                    if (onFail != null)
                    {
                        onFail(errorType, msg);
                    }
                }
            }
        }

        /// <summary>
        /// The PlayerPrefs cache record; it is valid only for the iteration and player id stored in
        /// it.
        /// </summary>
        [Serializable]
        struct PreviousLeaderboard
        {
            public string playfabId;
            public int iteration;
            public List<PlayerLeaderboardData> players;
        }

        /// <summary>
        /// The reply of GetPreviousStatisticData. A null value becomes -1 in GetPlayersPhpRsult.
        /// </summary>
        [Serializable]
        struct StatisticData
        {
            public string statistic;
            public int iteration;
            public int? value;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Sorts higher Value first, so Array.BinarySearch with this comparer works on rows in
        /// descending score order.
        /// </summary>
        private class ArchivePlayerComparer : IComparer<ArchivePlayer>
        {
            public ArchivePlayerComparer()
            {
            }
            public int Compare(ArchivePlayer x, ArchivePlayer y)
            {
                if (x.Value > y.Value)
                    return -1;
                if (x.Value < y.Value)
                    return 1;
                return 0;
            }
        }
        #endregion
    }
}
