/*
 * Provides the shared plumbing for the plugin's PlayFab calls: running cloud script functions,
 * mapping their results to error types, measuring the clock offset from the server, posting forms
 * to a PHP endpoint, and parsing statistic and leaderboard JSON. A cloud script call packs the
 * caller's callbacks and state into an object array, passes it through the PlayFab custom-data
 * slot, and unpacks it in the static success or failure handler. Rate-limit failures are retried
 * from coroutines on a lazily created controller object, with a growing delay until a settings
 * limit is passed. Callers should check CheckAccess before sending requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    internal static class PlayFabHelper
    {
        #region Main Field
        public static Dictionary<ScriptType, int> cloudScriptVersions = new Dictionary<ScriptType, int>();

        /// <summary>
        /// Raised after the caller's OnFail when a cloud script returns result type 7, so client
        /// code can react to a rejected session ticket on any call.
        /// </summary>
        public static Action WrongSessionTicket = null;

        public static readonly string prefixPlayerPref = "PF_";
        public static readonly string dataSeparator = "_";

        /// <summary>
        /// Backing field for the PlayFabController property; set only by its getter.
        /// </summary>
        private static PlayFabController playFabController = null;

        #region php
        /// <summary>
        /// Form field names that RunPhpScript posts; the script on the other end reads its
        /// arguments under these keys.
        /// </summary>
        private static readonly string textType = "type";
        private static readonly string textTitleID = "titleID";
        private static readonly string textArg1 = "arg1";
        private static readonly string textArg2 = "arg2";
        /// <summary>
        /// Endpoint that RunPhpScript posts its form to.
        /// </summary>
        private static readonly string phpLink = "https://scripts.example/PlayFab.php";
        #endregion
        #endregion

        /// <summary>
        /// Host for every coroutine in this class (retries and PHP requests). On first use it
        /// creates a GameObject named "PlayFabPlugin" carrying the component. Unity's overloaded
        /// null check also treats a destroyed component as null, so a new one is created if the old
        /// object was destroyed.
        /// </summary>
        public static PlayFabController PlayFabController
        {
            get
            {
                if (playFabController == null)
                {
                    GameObject g = new GameObject("PlayFabPlugin");
                    playFabController = g.AddComponent<PlayFabController>();
                }
                return playFabController;
            }
        }

        #region Time
        // Time
        private static TimeSpan? timeDiffernce = null;
        /// <summary>
        /// Set only by GetTimeSuccess; both offsets stay null until SetTimeDiffernce has completed
        /// once.
        /// </summary>
        private static TimeSpan? fullHourTimeDiffernce = null;
        /// <summary>
        /// Local clock minus server time, as measured by the last successful SetTimeDiffernce call.
        /// </summary>
        public static TimeSpan? TimeDiffernce
        {
            get
            {
                return timeDiffernce;
            }
        }
        /// <summary>
        /// TimeDiffernce rounded to a whole or half hour, with rounding thresholds at 15 and 45
        /// minutes; see GetTimeSuccess.
        /// </summary>
        public static TimeSpan? FullHourTimeDiffernce
        {
            get
            {
                return fullHourTimeDiffernce;
            }
        }
        #endregion

        #region Server Script
        /// <summary>
        /// Runs the "CheckSessionTicket" cloud function, which gets only the session ticket that
        /// ExecuteCloudScript adds. The caller's callbacks and state are wrapped in a three-element
        /// array, so the wrappers below can tell which ones to call.
        /// </summary>
        public static void CheckSessionTicket(CustomDataResult OnSuccess, CustomDataError OnFail, object customData)
        {
            Log("CheckSessionTicket");
            string function = "CheckSessionTicket";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            ExecuteCloudScript(function, parameters, CheckSessionTicketSuccess, CheckSessionTicketFail, new object[] { OnSuccess, OnFail, customData });
        }
        /// <summary>
        /// The server's return value is discarded; OnSuccess receives only the caller's original
        /// customData from slot 2.
        /// </summary>
        private static void CheckSessionTicketSuccess(object value, object customData)
        {
            Log("CheckSessionTicketSuccess");
            object[] cd = (object[])customData;
            // If the array does not have exactly three elements, neither callback is called.
            if (cd != null && cd.Length == 3)
            {
                CustomDataResult OnSuccess = (CustomDataResult)cd[0];
                if (OnSuccess != null)
                    OnSuccess((object)cd[2]);
            }
        }
        /// <summary>
        /// Passes the error type and message through unchanged, together with the caller's
        /// customData.
        /// </summary>
        private static void CheckSessionTicketFail(ErrorType errorType, string msg, object customData)
        {
            Log("CheckSessionTicketFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] cd = (object[])customData;
            if (cd != null && cd.Length == 3)
            {
                CustomDataError OnFail = (CustomDataError)cd[1];
                if (OnFail != null)
                    OnFail(errorType, msg, cd[2]);
            }
        }

        /// <summary>
        /// Adds the current session ticket to the caller's own dictionary before sending.
        /// Dictionary.Add throws if the dictionary already has a "SessionTicket" key, so pass a
        /// fresh dictionary for each call. The custom data array holds [OnSuccess, OnFail,
        /// customData, request, 0f]; the handlers require exactly five elements. Slot 3 lets a
        /// failure resend the same request, and slot 4 is the backoff exponent.
        /// </summary>
        public static void ExecuteCloudScript(string functionName, Dictionary<string, object> parameters, CloudScriptResult OnSuccess, CustomDataError OnFail, object customData, int? revision = null)
        {
            Log("ExecuteCloudScript: functionName - " + functionName);
            parameters.Add("SessionTicket", PlayFabAuthentication.SessionTicket);
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = functionName,
                FunctionParameter = parameters
            };
            // Without a revision, the request keeps PlayFab's default revision selection.
            if(revision.HasValue)
            {
                request.RevisionSelection = CloudScriptRevisionOption.Specific;
                request.SpecificRevision = revision.Value;
            }
            PlayFabClientAPI.ExecuteCloudScript(request, ExecuteCloudScriptSuccess, ExecuteCloudScriptFail, new object[] { OnSuccess, OnFail, customData, request, 0f });
        }
        /// <summary>
        /// Exponential backoff retry used for PlayFab rate-limit errors. The exponent in slot 4 is
        /// updated inside the shared array, so each retry of the same request waits longer: 10^0 =
        /// 1 s, then 10^0.2 ≈ 1.58 s, 10^0.4 ≈ 2.51 s, 10^0.6 ≈ 3.98 s, and so on.
        /// </summary>
        private static IEnumerator ExecuteCloudScriptAgain(ExecuteCloudScriptRequest request, object customData)
        {
            object[] data = (object[])customData;
            float power = (float)data[4];
            float waitTime = Mathf.Pow(10, power);
            power += 0.2f;
            data[4] = power;
            Log("ExecuteCloudScriptAgain, function - " + request.FunctionName + 
                ", waitTime - " + waitTime);
            // When the next wait would exceed MaxRequestTime, the caller gets
            // RequestRateLimitExceeded and no more requests are sent. With a limit of 3 s, for
            // example, the fourth wait (3.98 s) ends the retries.
            if (waitTime > PlayFabPluginSettings.MaxRequestTime)
            {
                CustomDataError OnFail = (CustomDataError)data[1];
                if (OnFail != null)
                    OnFail(ErrorType.RequestRateLimitExceeded, string.Empty, data[2]);
            }
            else
            {
                yield return new WaitForSeconds(waitTime);
                // Sends the same data array, so the success and failure handlers see the updated
                // exponent.
                PlayFabClientAPI.ExecuteCloudScript(request, ExecuteCloudScriptSuccess, ExecuteCloudScriptFail, data);
            }
        }

        /// <summary>
        /// Fixed-delay retry used when the cloud script itself reports the request-size limit
        /// (result type 6). The exponent in slot 4 is not changed here.
        /// </summary>
        private static IEnumerator ExecuteCloudScriptAgain(ExecuteCloudScriptRequest request, object customData, float waitTime)
        {
            Log("ExecuteCloudScriptAgain, function - " + request.FunctionName +
                ", waitTime - " + waitTime);
            yield return new WaitForSeconds(waitTime);
            PlayFabClientAPI.ExecuteCloudScript(request, ExecuteCloudScriptSuccess, ExecuteCloudScriptFail, customData);
           
        }

        /// <summary>
        /// Central result handler for every ExecuteCloudScript call. The function must return a
        /// JSON object whose "ResultType" is an unsigned integer: 0 passes "Value" to OnSuccess, 6
        /// resends the request, and other known codes become specific ErrorType values for OnFail.
        /// </summary>
        private static void ExecuteCloudScriptSuccess(ExecuteCloudScriptResult obj)
        {
            Log("ExecuteCloudScriptSuccess - " + obj.APIRequestsIssued);
            // Server-side log lines are forwarded only when both ServerLogEnable and LogEnable are
            // set (see Log).
            if (PlayFabPluginSettings.ServerLogEnable && obj.Logs != null)
            {
                for (int i = 0; i < obj.Logs.Count; i++)
                {
                    Log("server log: " + obj.Logs[i].Message);
                }
            }
                
            object[] cd = (object[])obj.CustomData;
            // Results whose custom data is not the five-element array built by ExecuteCloudScript
            // are dropped without calling either callback.
            if (cd != null && cd.Length == 5)
            {
                CloudScriptResult OnSuccess = (CloudScriptResult)cd[0];
                CustomDataError OnFail = (CustomDataError)cd[1];
                object customData = cd[2];

                // A script exception or API error inside the cloud function shows up here, not in
                // ExecuteCloudScriptFail; ServerScriptFail looks through the logs for a more
                // precise error.
                if (obj.Error != null)
                {
                    ServerScriptFail(obj, OnFail, customData);
                    return;
                }

                JsonObject result = ((JsonObject)obj.FunctionResult);
                
                // The ResultType value must deserialize as ulong. A missing key or any other type
                // is reported as a ServerScript error with no further checks.
                if (result.Keys.Contains("ResultType") && result["ResultType"].GetType() == typeof(ulong))
                {
                    ulong resultType = (ulong)result["ResultType"];
                    switch (resultType)
                    {
                        case 0: // Success 
                            if (OnSuccess != null)
                            {
                                // A success without "Value" still calls OnSuccess, with null as
                                // the value.
                                if (result.Keys.Contains("Value"))
                                    OnSuccess(result["Value"], customData);
                                else
                                    OnSuccess(null, customData);
                            }
                            break;
                        case 1: // Wrong leaderboard ID 
                            if (OnFail != null)
                                OnFail(ErrorType.WrongLeaderboardID, string.Empty, customData);
                            break;
                        case 2: // Data wrong format 
                            if (OnFail != null)
                            {
                                // For result type 2 the server's "Value" is turned into text and
                                // passed as the error message.
                                if (result.Keys.Contains("Value"))
                                    OnFail(ErrorType.ServerScript, result["Value"].ToString(), customData);
                                else
                                    OnFail(ErrorType.ServerScript, string.Empty, customData);
                            }
                            break;
                        case 3: // Score not higher 
                            if (OnFail != null)
                                OnFail(ErrorType.ValueNotHigher, string.Empty, customData);
                            break;
                        case 4: // We cant find previous iteration(when client request current iteration) or next iteration(when client request next iteration) 
                            if (OnFail != null)
                                OnFail(ErrorType.PreviousIterationDoesntExist, string.Empty, customData);
                            break;
                        case 5: // User is not in leaderboard and cant be added(client send current iteration) 
                            if (OnFail != null)
                                OnFail(ErrorType.UserNotInLeaderboard, string.Empty, customData);
                            break;
                        case 6: // Request limit size
                            // The original request object comes back on the result, so it can be
                            // sent again unchanged after a random 0.5–1.5 s delay. The caller gets
                            // no callback until a later attempt finishes.
                            ExecuteCloudScriptRequest request = (ExecuteCloudScriptRequest)obj.Request;
                            PlayFabController.StartCoroutine(ExecuteCloudScriptAgain(request, obj.CustomData, UnityEngine.Random.Range(0.5f, 1.5f)));
                            break;
                        case 7: // Wrong Session Ticket
                            if (OnFail != null)
                                OnFail(ErrorType.WrongSessionTicket, string.Empty, customData);

                            // Action from Client Script
                            if (WrongSessionTicket != null)
                                WrongSessionTicket();
                            break;
                        case 8: // Tournament Configuration
                            if (OnFail != null)
                                OnFail(ErrorType.TournamentConfiguration, string.Empty, customData);
                            break;
                        case 9: // Player Already In Tournament
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerAlreadyInTournament, string.Empty, customData);
                            break;
                        case 10: // Tournament Not Opened
                            if (OnFail != null)
                                OnFail(ErrorType.TournamentNotOpened, string.Empty, customData);
                            break;
                        case 11: // Player Already Finish Tournament
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerFinishTournament, string.Empty, customData);
                            break;
                        case 12: // Player Not Exist In Tournament
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerNotInTournament, string.Empty, customData);
                            break;
                        case 13: // Tournament Not Exist on server
                            if (OnFail != null)
                                OnFail(ErrorType.TournamentNotExist, string.Empty, customData);
                            break;
                        case 14: // Tournament close for join
                            if (OnFail != null)
                                OnFail(ErrorType.TournamentJoinClosed, string.Empty, customData);
                            break;
                        #region Guild
                        case 15: // GuildNameOwned 
                            if (OnFail != null)
                                OnFail(ErrorType.GuildNameOwned, string.Empty, customData);
                            break;
                        case 16: // PlayerAlreadyInGuild 
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerAlreadyInGuild, string.Empty, customData);
                            break;
                        case 17: // InvalidGuildConfiguration 
                            if (OnFail != null)
                                OnFail(ErrorType.InvalidGuildConfiguration, string.Empty, customData);
                            break;
                        case 18: // GuildNotExist 
                            if (OnFail != null)
                                OnFail(ErrorType.GuildNotExist, string.Empty, customData);
                            break;
                        case 19: // GuildMaxMemberCount 
                            if (OnFail != null)
                                OnFail(ErrorType.GuildMaxMemberCount, string.Empty, customData);
                            break;
                        case 20: // PlayerNotInGuild 
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerNotInGuild, string.Empty, customData);
                            break;
                        case 21: // PlayerNotLeader 
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerNotLeader, string.Empty, customData);
                            break;
                        case 22: // PlayerNotRequested 
                            if (OnFail != null)
                                OnFail(ErrorType.PlayerNotRequested, string.Empty, customData);
                            break;
                        case 23: // LeaderCantLeave
                            if (OnFail != null)
                                OnFail(ErrorType.LeaderCantLeave, string.Empty, customData);
                            break;
                        #endregion
                        case 24: // InvalidMultiplayerConfiguration
                            if (OnFail != null)
                                OnFail(ErrorType.InvalidMultiplayerConfiguration, string.Empty, customData);
                            break;
                        default: // unknown
                            if (OnFail != null)
                                OnFail(ErrorType.ServerScript, "Wromg result type", customData);
                            break;
                    }
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.ServerScript, "Wromg result type", customData);
                }
            }
        }
        /// <summary>
        /// Handles transport-level and PlayFab API failures of a cloud script call. The two
        /// rate-limit codes start the exponential backoff retry while the request is still in slot
        /// 3; every other error goes to OnFail as ErrorType.PlayFab with PlayFab's message.
        /// </summary>
        private static void ExecuteCloudScriptFail(PlayFabError obj)
        {
            Log("ExecuteCloudScriptFail - " + obj.Error.ToString() + ", " + obj.ErrorMessage);

            object[] cd = (object[])obj.CustomData;
            if (cd != null && cd.Length == 5)
            {
                if ((obj.Error == PlayFabErrorCode.APIRequestLimitExceeded || obj.Error == PlayFabErrorCode.APIClientRequestRateLimitExceeded))
                {
                    // Slot 3 is always the request when the call came through ExecuteCloudScript;
                    // a null there skips the retry and reports the failure.
                    if (cd[3] != null)
                    {
                        PlayFabController.StartCoroutine(ExecuteCloudScriptAgain((ExecuteCloudScriptRequest)cd[3], obj.CustomData));
                        return;
                    }
                }
                
                CustomDataError OnFail = (CustomDataError)cd[1];
                object customData = cd[2];

                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage, customData);
            }
        }

        /// <summary>
        /// Turns a cloud script error into an ErrorType. Logs are scanned from newest to oldest,
        /// and the first Error-level entry with apiError.errorCode stored as ulong decides the
        /// result. 1195 maps to WrongLeaderboardID, 1000 and 1001 to InvalidParams, and any other
        /// code to PlayFab with the API message. If no log matches, the script error message is
        /// used; if OnFail is null, nothing runs.
        /// </summary>
        private static void ServerScriptFail(ExecuteCloudScriptResult result, CustomDataError OnFail, object customData)
        {
            if (OnFail != null)
            {
                if (result.Logs != null)
                {
                    for(int i = result.Logs.Count - 1; i >= 0; i--)
                    {
                        LogStatement log = result.Logs[i];

                        if (log.Level == "Error" && log.Data != null && log.Data.GetType() == typeof(JsonObject))
                        {
                            JsonObject data = (JsonObject)log.Data;
                            if (data.Keys.Contains("apiError") && data["apiError"].GetType() == typeof(JsonObject))
                            {
                                JsonObject apiError = (JsonObject)data["apiError"];
                                if (apiError.Keys.Contains("errorCode") && apiError["errorCode"].GetType() == typeof(ulong))
                                {
                                    ulong errorCode = (ulong)apiError["errorCode"];
                                    if (errorCode == 1195) // Wrong leaderboard ID 
                                        OnFail(ErrorType.WrongLeaderboardID, string.Empty, customData);
                                    else if (errorCode == 1000) // The request had parameter validation errors
                                        OnFail(ErrorType.InvalidParams, apiError.Keys.Contains("errorDetails") ?
                                                                        apiError["errorDetails"].ToString() : result.Error.Message, customData);
                                    else if (errorCode == 1001) // user not found
                                        OnFail(ErrorType.InvalidParams, "user not found", customData);
                                    else
                                        OnFail(ErrorType.PlayFab, apiError.Keys.Contains("errorMessage") ?
                                                                  apiError["errorMessage"].ToString() : result.Error.Message, customData);
                                    // Only the newest matching log entry is reported; older ones
                                    // are ignored.
                                    return;
                                }
                            }
                        }
                    }
                }
                OnFail(ErrorType.PlayFab, result.Error.Message, customData);
            }
        }
        #endregion

        /// <summary>
        /// Measures the offset between the local clock and PlayFab's server time. The local time is
        /// taken before the request is sent and stored with the callbacks in [time, customData,
        /// OnSuccess, OnFail], which GetTimeSuccess and GetTimeFail unpack. If CheckAccess fails,
        /// OnFail is called at once with null instead of the caller's customData.
        /// </summary>
        public static void SetTimeDiffernce(CustomDataResult OnSuccess, CustomDataError OnFail, object customData)
        {
            Log("SetTimeDiffernce");
            ErrorType error = CheckAccess();
            if (error == ErrorType.None)
            {
                GetTimeRequest request = new GetTimeRequest();
                PlayFabClientAPI.GetTime(request, GetTimeSuccess, GetTimeFail,
                    new object[] { System.DateTime.Now, customData, OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty, null);
            }
        }

        #region PlayFab Client API
        #region Server Time
        /// <summary>
        /// Computes the offset as local time before the request minus the server time in the reply,
        /// so network latency is counted in the difference.
        /// </summary>
        private static void GetTimeSuccess(GetTimeResult obj)
        {
            Log("GetTimeSuccess");
            object[] customData = (object[])obj.CustomData;
            if (customData.Length == 4)
            {
                DateTime timeBeforeRequest = (DateTime)customData[0];
                object playFabClassCustomData = customData[1];
                CustomDataResult OnSuccess = (CustomDataResult)customData[2];
                DateTime serverTime = obj.Time;
                timeDiffernce = timeBeforeRequest - serverTime;
                // Full hour difference
                TimeSpan ts = timeDiffernce.Value;
                // Rounds to the nearest half hour using only the minutes part. For example, 2 h 50
                // m gives 3 h, 2 h 20 m gives 2 h 30 m, 2 h 10 m gives 2 h, and −1 h 50 m (Minutes
                // −50, Hours −1) gives −2 h. Seconds are ignored, and the Days component of the
                // offset is not included.
                if (ts.Minutes >= 45)
                    fullHourTimeDiffernce = new TimeSpan(ts.Hours + 1, 0, 0);
                else if (ts.Minutes >= 15)
                    fullHourTimeDiffernce = new TimeSpan(ts.Hours, 30, 0);
                else if (ts.Minutes <= -45)
                    fullHourTimeDiffernce = new TimeSpan(ts.Hours - 1, 0, 0);
                else if (ts.Minutes <= -15)
                    fullHourTimeDiffernce = new TimeSpan(ts.Hours, -30, 0);
                else
                    fullHourTimeDiffernce = new TimeSpan(ts.Hours, 0, 0);

                // The offsets are stored before OnSuccess runs, so the callback can read
                // TimeDiffernce and FullHourTimeDiffernce.
                if (OnSuccess != null)
                    OnSuccess(playFabClassCustomData);
            }
        }
        /// <summary>
        /// Neither offset is changed on failure; they keep the values from the last successful
        /// call, or stay null.
        /// </summary>
        private static void GetTimeFail(PlayFabError obj)
        {
            Log("GetTimeFail - " + obj.ErrorMessage);

            object[] customData = (object[])obj.CustomData;
            if (customData.Length == 4)
            {
                object playFabClassCustomData = customData[1];
                CustomDataError OnFail = (CustomDataError)customData[3];

                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage, playFabClassCustomData);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// A CheckInternetConnection delegate in settings, when set, replaces Unity's reachability
        /// check. Note that Unity's check shows only whether a network is available, not whether
        /// the server can be reached.
        /// </summary>
        public static bool InternetReachability
        {
            get
            {
                if (PlayFabPluginSettings.CheckInternetConnection == null)
                    return Application.internetReachability != NetworkReachability.NotReachable;
                else
                    return PlayFabPluginSettings.CheckInternetConnection();
            }
        }

        #region Log
        /// <summary>
        /// Writes only when LogEnable is set and a LogAction is assigned. Each line is prefixed
        /// with "[Playfab][" + type + "] ", so output from different plugin scripts can be told
        /// apart.
        /// </summary>
        public static void Log(string text, ScriptType type)
        {
            if (PlayFabPluginSettings.LogEnable)
            {
                string logHeader = "[Playfab][" + type.ToString() + "] ";
                if (PlayFabPluginSettings.LogAction != null)
                    PlayFabPluginSettings.LogAction(logHeader + text);
            }
        }
        /// <summary>
        /// Shorthand used by this class; tags every message as ScriptType.Helper.
        /// </summary>
        private static void Log(string text)
        {
            Log(text, ScriptType.Helper);
        }
        #endregion

        /// <summary>
        /// Checks preconditions in a fixed order and returns the first one that fails:
        /// connectivity, then plugin initialization, then login. For example, when offline and not
        /// logged in, the result is InternetNotReachable.
        /// </summary>
        public static ErrorType CheckAccess()
        {
            if (!InternetReachability)
                return ErrorType.InternetNotReachable;
            if (!PlayFabAuthentication.Initialized)
                return ErrorType.PluginNotInitialized;
            if (!PlayFabAuthentication.LoggedIn)
                return ErrorType.UserNotLoggedIn; 
            return ErrorType.None;
        }



        #region WWWForm
        /// <summary>
        /// Posts the action type (as its integer value), the PlayFab title ID and both arguments as
        /// a form to the PHP endpoint. The request starts when the WWW object is created, and the
        /// coroutine on the controller waits for the reply.
        /// </summary>
        public static void RunPhpScript(PhpActionType actionType, string arg1, string arg2, RunPhpScriptResult onResult, object customData = null)
        {
            Log("RunPhpScript: actionType - " + actionType.ToString() + ", arg1 - " + arg1 + ", arg2 - " + arg2); 

            WWWForm form = new WWWForm();
            form.AddField(textType, (int)actionType);
            form.AddField(textTitleID, PlayFabSettings.TitleId);
            form.AddField(textArg1, arg1);
            form.AddField(textArg2, arg2);

            PlayFabController.StartCoroutine(PhpScript(new WWW(phpLink, form), onResult, customData));
        }

        /// <summary>
        /// Polls once per frame until the request finishes or reports an error, so an error ends
        /// the wait early. A successful body is parsed with JsonUtility into PhpResult; any error
        /// becomes ConnectionFailed with empty data.
        /// </summary>
        private static IEnumerator PhpScript(WWW www, RunPhpScriptResult onResult, object customData)
        {
            Log("PhpScript");

            while (!www.isDone && string.IsNullOrEmpty(www.error))
                yield return null;

            PhpResult res = new PhpResult();
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                Log("PhpScript success");
                res = JsonUtility.FromJson<PhpResult>(www.text);
            }
            else
            {
                Log("PhpScript fail - " + (string.IsNullOrEmpty(www.error) ? string.Empty : www.error));
                res = new PhpResult()
                {
                    resultType = PhpResultType.ConnectionFailed,
                    data = string.Empty
                };
            }

            // The WWW object is disposed only after its text has been read. The parsed result is a
            // separate object, so it is still usable in the callback.
            www.Dispose();

            if (onResult != null)
                onResult(res, customData);
        }
        #endregion

        #region Parse
        /// <summary>
        /// Builds statistic versions from a cloud script JSON object. A missing "StatisticVersions"
        /// key gives an empty array, not null. Each field is copied only when it exists with the
        /// expected JSON type, so missing or malformed fields keep their defaults. Date strings
        /// that parse are converted to UTC.
        /// </summary>
        internal static PlayerStatisticVersion[] JsonObjectToPlayerStatisticVersion(JsonObject playerStatisticVersionJson)
        {
            PlayerStatisticVersion[] statisticVersionArray = new PlayerStatisticVersion[0];

            if (playerStatisticVersionJson.Keys.Contains("StatisticVersions"))
            {
                JsonArray statisticVersions = (JsonArray)playerStatisticVersionJson["StatisticVersions"];

                statisticVersionArray = new PlayerStatisticVersion[statisticVersions.Count];
                for (int i = 0; i < statisticVersions.Count; i++)
                {
                    PlayerStatisticVersion statisticVersion = new PlayerStatisticVersion();
                    JsonObject data = (JsonObject)statisticVersions[i];

                    if (data.Keys.Contains("StatisticName") && data["StatisticName"].GetType() == typeof(string))
                        statisticVersion.StatisticName = (string)data["StatisticName"];
                    if (data.Keys.Contains("Version") && data["Version"].GetType() == typeof(ulong))
                        statisticVersion.Version = (uint)(ulong)data["Version"];
                    DateTime date;
                    // One out variable is reused for all four date fields; each assignment happens
                    // only inside its own successful TryParse.
                    if (data.Keys.Contains("ActivationTime") && data["ActivationTime"].GetType() == typeof(string) && DateTime.TryParse((string)data["ActivationTime"], out date))
                        statisticVersion.ActivationTime = date.ToUniversalTime();
                    if (data.Keys.Contains("ScheduledActivationTime") && data["ScheduledActivationTime"].GetType() == typeof(string) && DateTime.TryParse((string)data["ScheduledActivationTime"], out date))
                        statisticVersion.ScheduledActivationTime = date.ToUniversalTime();
                    if (data.Keys.Contains("ScheduledDeactivationTime") && data["ScheduledDeactivationTime"].GetType() == typeof(string) && DateTime.TryParse((string)data["ScheduledDeactivationTime"], out date))
                        statisticVersion.ScheduledDeactivationTime = date.ToUniversalTime();
                    if (data.Keys.Contains("DeactivationTime") && data["DeactivationTime"].GetType() == typeof(string) && DateTime.TryParse((string)data["DeactivationTime"], out date))
                        statisticVersion.DeactivationTime = date.ToUniversalTime();
                    statisticVersionArray[i] = statisticVersion;
                }
            }

            return statisticVersionArray;
        }
        #endregion

        #region parse From JsonUtility
        /// <summary>
        /// JsonUtility cannot parse a top-level JSON array, so the array is wrapped as the
        /// "players" field of an object first. For example, "[{…},{…}]" becomes
        /// "{\"players\":[{…},{…}]}".
        /// </summary>
        public static List<UserLeaderboardData> PlayerLeaderboardEntryJsonToUserLeaderboardDataList(string data)
        {
            string fixedJson = "{\"players\":" + data + "}";
            PlayerLeaderboardEntries playerLeaderboardEntries = JsonUtility.FromJson<PlayerLeaderboardEntries>(fixedJson);
            return ToPlayerLeaderboardDataList(playerLeaderboardEntries.players);
        }
       
        /// <summary>
        /// Copies four fields from each entry, keeping the order of the input, so the list follows
        /// the order of the leaderboard response.
        /// </summary>
        private static List<UserLeaderboardData> ToPlayerLeaderboardDataList(List<PlayerLeaderboardEntry> entryList)
        {
            List<UserLeaderboardData> resultList = new List<UserLeaderboardData>();
            for (int i = 0; i < entryList.Count; i++)
            {
                resultList.Add(new UserLeaderboardData()
                {
                    playFabId = entryList[i].PlayFabId,
                    displayName = entryList[i].DisplayName,
                    position = entryList[i].Position,
                    value = entryList[i].StatValue
                });
            }
            return resultList;
        }
        #endregion
    }
}
