/*
 * Decides whether an app rating prompt may be shown for a named trigger, and launches it through
 * an action the host supplies. Init loads the apprater_ prefixed values from ParameterManager.
 * Unless the player has already rated, it then downloads a JSON config, which replaces those
 * values when every required key holds a value. Host code supplies delegates for launching,
 * readiness, rated state and skip state, and registers conditions that compare live game values
 * with the loaded targets. All state is static, so CanShowRaterForTrigger reflects the latest
 * loaded config, and ShowAppRater fires RaterWillOpen before launching, at most once per session.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using MIVEFEN.ProjectPluginParameters;
using MIVEFEN.LitJson;
using UnityEngine;

namespace MIVEFEN.Rater.Controller
{
    public class AppRaterController : MonoBehaviour
    {
        const string Tag = "[AppRaterController] ";

        static string raterTrigger = string.Empty;
        static string jsonUrl = string.Empty;
        static string jsonUrlOverride = string.Empty;
        static bool raterEnabled = true;
        static string currentConfigName = string.Empty;
        /// <summary>
        /// Set on the first successful show and never cleared here, so every later call returns
        /// AlreadyShown for the rest of the process.
        /// </summary>
        static bool ShownInSession = false;

        /// <summary>
        /// Keyed by condition name; each condition reads its target from targetValues under the
        /// same key at the moment it is evaluated.
        /// </summary>
        static Dictionary<string, ICondition> conditions = new Dictionary<string, ICondition>();
        /// <summary>
        /// Holds bool, int or string values parsed from the _cond_ keys.
        /// </summary>
        static Dictionary<string, IComparable> targetValues = new Dictionary<string, IComparable>();

        /// <summary>
        /// A downloaded config must supply these keys with non-empty values; LoadValues appends
        /// every _cond_ key it sees, so the list can grow.
        /// </summary>
        static List<string> requiredKeys = new List<string>
        {
            "apprater_config_id",
            "apprater_cond_gamesession",
            "apprater_cond_game_counter",
            "apprater_cond_minimum_game_balance",
            "apprater_cond_minimum_win_in_row",
            "apprater_trigger",
            "apprater_enabled",
            "apprater_config_url",
            "apprater_link"
        };

        public static event Action RaterWillOpen;

        public class AnalyticsEvent
        {
            public string category;
            public string action;

            public AnalyticsEvent(string joinedString)
            {
                // Expects "category|action": "a|b" gives category a and action b, any further
                // parts are ignored, and text without a bar throws IndexOutOfRangeException.
                var parts = joinedString.Split('|');
                this.category = parts[0];
                this.action = parts[1];
            }

            public AnalyticsEvent(string category, string action)
            {
                this.category = category;
                this.action = action;
            }
        }
        
        static AnalyticsEvent analyticsEventLater;
        static AnalyticsEvent analyticsEventLow;
        static AnalyticsEvent analyticsEventHigh;
        static AnalyticsEvent analyticsEventCameBackAfterHigh;

        public static string ReviewUrl { get; private set; }

        static Func<bool> isRaterWindowReady;
        static Action launchRaterWindow;

        static Func<bool> alreadyRated;
        static Func<bool> skippedTooMuchTimes;

        /// <summary>
        /// 0 when the key is missing or not an integer; 0 turns off skip counting in
        /// StandardRaterBase.
        /// </summary>
        public static int maxSkipsToDisable;

        /// <summary>
        /// null before any attempt and while a download is pending, true once a response arrives
        /// even if it proves invalid, and false when the download fails.
        /// </summary>
        private static bool? configReceived = null;
        public static bool? ConfigReceived { get { return configReceived; } }

        private static bool debugConfigDownloadAttempted = false;
        public static bool? debugConfigValid = null;

        public static void Init()
        {
            LoadInitialValues();

            // Skips the download for players who already rated; if no rated delegate has been set
            // yet, the download goes ahead.
            if (ShouldTryDownloading())
            {
                DownloadConfig();
            }
        }

        static bool ShouldTryDownloading()
        {
            return alreadyRated == null || !alreadyRated();
        }

        public static void SetRaterLaunchAction(Action raterLaunchAction)
        {
            launchRaterWindow = raterLaunchAction;
        }

        public static void SetRaterHasRatedFunc(Func<bool> raterHasRatedFunc)
        {
            alreadyRated = raterHasRatedFunc;
        }

        public static void SetRaterHasSkippedTooMuchTimes(Func<bool> skippedTooMuchFunc)
        {
            skippedTooMuchTimes = skippedTooMuchFunc;
        }

        public static void SetRaterWindowReadinessGetter(Func<bool> readyFunc)
        {
            isRaterWindowReady = readyFunc;
        }

        public static void SetConfigUrlOverride(string urlOverride)
        {
            jsonUrlOverride = urlOverride;
        }

        public static void SetCondition(string conditionName, Func<bool> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
        {
            // The target is looked up on each evaluation, so a config reload changes the threshold
            // without registering again; by then the stored target must be a bool, or the cast
            // throws.
            conditions[conditionName] = new Condition<bool>(() => (bool)targetValues[conditionName], conditionValueGetter, comparisonOperator);
        }
        
        public static void SetCondition(string conditionName, Func<int> conditionValueGetter, ConditionOperator comparisonOperator = ConditionOperator.GEqualThan)
        {
            // Same lazy lookup as the bool overload; the stored target must be an int, so a value
            // parsed as a string makes the cast throw.
            conditions[conditionName] = new Condition<int>(() => (int)targetValues[conditionName], conditionValueGetter, comparisonOperator);
        }

        public static AnalyticsEvent GetAnalyticsEventFor(RaterResult result)
        {
            switch (result)
            {
                case RaterResult.NotShown: return null;
                case RaterResult.Later: return analyticsEventLater;
                case RaterResult.Low: return analyticsEventLow;
                case RaterResult.High: return analyticsEventHigh;
                case RaterResult.CameBackAfterHigh: return analyticsEventCameBackAfterHigh;
            }

            // Values outside the listed cases fall back to the Later event.
            return analyticsEventLater;
        }

        static void DownloadConfig()
        {
            // Reset so that CanShowRaterForTrigger answers ConfigBeingDownloaded until a callback
            // records the outcome.
            configReceived = null;
            debugConfigValid = null;
            debugConfigDownloadAttempted = true;

            // A non-empty override wins over the URL from the parameters.
            var url = !string.IsNullOrEmpty(jsonUrlOverride) ? jsonUrlOverride : jsonUrl;
            if (string.IsNullOrEmpty(url))
            {
                ConfigDownloadFailure("Empty url");
                return;
            }

            var wwwReq = new WWW(url);
            DownloadManager.GetText(wwwReq, (string json) => { SetConfig(json, "remote"); }, ConfigDownloadFailure);
        }

        static void LoadInitialValues()
        {
            var paramMan = ParameterManager.Instance;
            // Only keys starting with apprater_ reach LoadValues.
            var prefixedKeys = paramMan.GetAll((string key) => key.StartsWith("apprater_"));
            LoadValues(prefixedKeys);
        }

        static void LoadValues(Dictionary<string, string> vals)
        {
            foreach (var pair in vals)
            {
                if (pair.Key.Contains("_cond_"))
                {
                    if (!requiredKeys.Contains(pair.Key))
                    {
                        requiredKeys.Add(pair.Key);
                    }

                    // Example: "true" becomes bool true, "5" becomes int 5, and "abc" stays a
                    // string.
                    if (pair.Value == "true" || pair.Value == "false")
                    {
                        targetValues[pair.Key] = (pair.Value == "true");
                    }
                    else
                    {
                        int intValue;
                        if (Int32.TryParse(pair.Value, out intValue))
                        {
                            targetValues[pair.Key] = intValue;
                        }
                        else
                        {
                            targetValues[pair.Key] = pair.Value;
                        }
                    }
                }
            }

            // These indexers throw KeyNotFoundException when a key is absent; SetConfig guards
            // against this with its required-key check and its catch.
            currentConfigName = vals["apprater_config_id"];
            raterTrigger = vals["apprater_trigger"];
            jsonUrl = vals["apprater_config_url"];
            var enabledStr = vals["apprater_enabled"];
            // Only the exact strings "true" or "YES" enable the rater.
            raterEnabled = enabledStr == "true" || enabledStr == "YES";
            ReviewUrl = GetReviewUrl(vals);

            if (!vals.ContainsKey("apprater_not_now_never_show") || !Int32.TryParse(vals["apprater_not_now_never_show"], out maxSkipsToDisable))
            {
                maxSkipsToDisable = 0;
            }

            LoadAnalyticsValues(vals);
        }

        static string GetReviewUrl(Dictionary<string, string> vals)
        {
            return vals["apprater_link"];
        }

        static void LoadAnalyticsValues(Dictionary<string, string> vals)
        {
            analyticsEventLater = !vals.ContainsKey("apprater_analytics_later") ? null : new AnalyticsEvent(vals["apprater_analytics_later"]);
            analyticsEventLow = !vals.ContainsKey("apprater_analytics_1-3") ? null : new AnalyticsEvent(vals["apprater_analytics_1-3"]);
            analyticsEventHigh = !vals.ContainsKey("apprater_analytics_4-5") ? null : new AnalyticsEvent(vals["apprater_analytics_4-5"]);
            analyticsEventCameBackAfterHigh = !vals.ContainsKey("apprater_analytics_back-4-5") ? null : new AnalyticsEvent(vals["apprater_analytics_back-4-5"]);
        }

        public static bool ShowAppRater(string trigger)
        {
            if (CanShowRaterForTrigger(trigger) == RaterShowResult.Ok)
            {
                // Marked before launching, so any call made while the launch runs gets
                // AlreadyShown.
                ShownInSession = true;

                if (RaterWillOpen != null)
                    RaterWillOpen();

                LaunchRater();
                return true;
            }

            return false;
        }

        public static RaterShowResult CanShowRaterForTrigger(string trigger)
        {
            // While a download started by Init has no answer yet, the prompt is held back even if
            // every other check would pass.
            if (!configReceived.HasValue && debugConfigDownloadAttempted)
            {
                return RaterShowResult.ConfigBeingDownloaded;
            }

            if (ShownInSession)
                return RaterShowResult.AlreadyShown;


            // The checks run in this order and the first failure is the result; conditions are
            // evaluated last, and only when everything else passes.
            if (!raterEnabled)
                return RaterShowResult.IsNotEnabled;
            if (trigger != raterTrigger)
                return RaterShowResult.InactiveTrigger;
            if (alreadyRated != null && alreadyRated())
                return RaterShowResult.AlreadyRated;
            if (skippedTooMuchTimes != null && skippedTooMuchTimes())
                return RaterShowResult.SkippedTooManyTimes;
            if (isRaterWindowReady != null && !isRaterWindowReady())
                return RaterShowResult.WindowNotReady;
            // Any reachability other than NotReachable passes.
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return RaterShowResult.NoConnection;

            var isAnyConditionMismatched = false;
            // Example: a target of 3 and a game value of 5 under GEqualThan compare 5 with 3,
            // giving 1, which satisfies the condition. The first unsatisfied condition ends the
            // loop, and with no conditions registered the result is Ok.
            foreach (var pair in conditions)
            {
                if (!pair.Value.IsSatisfied())
                {
                    isAnyConditionMismatched = true;
                    break;
                }
            }

            return isAnyConditionMismatched ? RaterShowResult.ConditionsNotSatisfied : RaterShowResult.Ok;
        }

        static void SetConfig(string json, string configSource)
        {
            // Set before parsing, so a malformed response still ends the pending state.
            configReceived = true;

            try
            {
                var data = JsonMapper.ToObject<Dictionary<string, string>>(json);

                // Every required key, including the _cond_ keys collected so far, must be present
                // and non-empty; otherwise the whole config is rejected.
                foreach (var key in requiredKeys)
                {
                    string temp;
                    if (!data.TryGetValue(key, out temp))
                        throw new Exception("No required key in new config: " + key);

                    if (string.IsNullOrEmpty(temp))
                        throw new Exception("No value for required key in new config: " + key);
                }

                LoadValues(data);
                debugConfigValid = true;
            }
            catch (Exception)
            {
                LoadInitialValues(); //This should ensure that no property is missing, it doesn't quarantee correct setup though.
                debugConfigValid = false;
            }
        }

        static void ConfigDownloadFailure(string error)
        {
            // The error text is dropped; the rater keeps running on the values loaded locally in
            // Init.
            configReceived = false;
        }

        static void LaunchRater()
        {
            // Throws NullReferenceException if no launch action was set; StandardRaterBase sets
            // one in its Init.
            launchRaterWindow();
        }

        public static string GetDebugString()
        {
            var str = "";
            str += "Config download attempted: " + debugConfigDownloadAttempted + "\n";
            // A dash means null, that is, no outcome recorded yet.
            str += "Received config: " + (!ConfigReceived.HasValue ? "-" : ConfigReceived.ToString()) + "\n";
            str += "Config valid: " + (!debugConfigValid.HasValue ? "-" : debugConfigValid.ToString()) + "\n";

            str += "Config name: " + currentConfigName + "\n";
            str += "Review url: " + ReviewUrl + "\n";

            str += "Condition count: " + conditions.Count + "\n";
            str += "Trigger: " + raterTrigger + "\n";

            foreach (var cond in conditions)
            {
                str = str + cond.Key + " => " + cond.Value.GetDebugString() + "\n";
            }

            return str;
        }
    }
}
