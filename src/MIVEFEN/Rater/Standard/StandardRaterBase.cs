/*
 * Provides a per-type singleton component that wires a game's rating prompt into
 * AppRaterController and records the player's answers. A subclass calls the protected Init with
 * getters for session count, game count, balance and win streak, plus the window delegates. Init
 * loads saved state first, so the rated check is ready when the controller decides whether to
 * download its config. Show and CanShow forward to the controller. NoAction, LowAction and
 * HighAction update the rated flag or the skip count, report to analytics and save to PlayerPrefs.
 */
using System;
using UnityEngine;
using MIVEFEN.Rater.Controller;

namespace MIVEFEN.Rater.Standard
{
    public abstract class StandardRaterBase<T> : MonoBehaviour where T : StandardRaterBase<T>
    {
        /// <summary>
        /// Each closed generic type has its own static field, so every subclass gets its own
        /// instance.
        /// </summary>
        static T instance;
        const string PrefsKey = "Rater";
        const string SkippedTimesPrefsKey = "RaterSkips";
        /// <summary>
        /// Stored in place of the skip count once the limit is reached; it marks the prompt as
        /// skipped too often.
        /// </summary>
        const int DisabledBySkipsValue = -1;

        bool rated = false;
        int skips = 0;

        bool ratedHighAndMinimized = false; //For reporting analytics

        RaterResult result;
        Action<string, string> analyticsAction;

        public abstract void Init();

        int MaxSkips
        {
            get { return AppRaterController.maxSkipsToDisable; }
        }

        string ReviewUrl
        {
            get { return AppRaterController.ReviewUrl; }
        }

        public static T Instance
        {
            get
            {
                // Unity's null check also treats a destroyed component as missing, so a new one is
                // created in that case.
                if (!instance)
                {
                    instance = CreateNew();
                }
                return instance;
            }
        }

        static T CreateNew()
        {
            var gameObj = new GameObject("StandardRater");
            DontDestroyOnLoad(gameObj);
            return gameObj.AddComponent<T>();
        }

        protected void Init(Func<int> sessionGetter, Func<int> gameCounterGetter, Func<int> gameBalanceGetter, Func<int> wonInARowGetter, Func<bool> canLaunchWindowFunc, Action launchWindowAction)
        {
            // Must run before AppRaterController.Init, which calls HasRatedAlready to decide
            // whether to download.
            Load();

            AppRaterController.SetRaterHasRatedFunc(HasRatedAlready);
            AppRaterController.SetRaterHasSkippedTooMuchTimes(HasSkippedTooMuchTimes);
            AppRaterController.Init();

            // Registered after the controller has loaded its targets; the names match keys the
            // controller requires, and each condition passes when the game value is at least the
            // target.
            AppRaterController.SetCondition("apprater_cond_gamesession", sessionGetter, ConditionOperator.GEqualThan);
            AppRaterController.SetCondition("apprater_cond_game_counter", gameCounterGetter, ConditionOperator.GEqualThan);
            AppRaterController.SetCondition("apprater_cond_minimum_game_balance", gameBalanceGetter, ConditionOperator.GEqualThan);
            AppRaterController.SetCondition("apprater_cond_minimum_win_in_row", wonInARowGetter, ConditionOperator.GEqualThan);

            AppRaterController.SetRaterWindowReadinessGetter(canLaunchWindowFunc);
            AppRaterController.SetRaterLaunchAction(launchWindowAction);
        }

        public void SetAnalyticsAction(Action<string, string> analyticsAction)
        {
            this.analyticsAction = analyticsAction;
        }

        protected void SetParent(Transform parent)
        {
            this.transform.parent = parent;
        }

        public bool CanShow(string trigger)
        {
            return AppRaterController.CanShowRaterForTrigger(trigger) == RaterShowResult.Ok;
        }

        public bool Show(string trigger)
        {
            return AppRaterController.ShowAppRater(trigger);
        }

        public void NoAction()
        {
            ReportToAnalytics(RaterResult.Later);

            // Skips are counted only when a positive limit is configured. With a limit of 3 the
            // count goes 0, 1, 2, and the third Later stores -1, which disables the prompt.
            if (MaxSkips > 0)
            {
                skips++;
                if (skips >= MaxSkips)
                {
                    skips = DisabledBySkipsValue;
                }

                Save();
            }
        }

        public void LowAction()
        {
            // Any rating, low or high, stops future prompts through HasRatedAlready.
            rated = true;
            ReportToAnalytics(RaterResult.Low);
            Save();
        }

        public void HighAction()
        {
            rated = true;
            ReportToAnalytics(RaterResult.High);
            // Set before the URL opens, so the resume after the player leaves for the store
            // reports CameBackAfterHigh.
            ratedHighAndMinimized = true;
            OpenReviewURL();
            Save();
        }

        bool HasRatedAlready()
        {
            return rated;
        }

        bool HasSkippedTooMuchTimes()
        {
            return skips == DisabledBySkipsValue;
        }

        void OpenReviewURL()
        {
            Application.OpenURL(ReviewUrl);
        }

        void ReportToAnalytics(RaterResult result)
        {
            if (analyticsAction != null)
            {
                var evt = AppRaterController.GetAnalyticsEventFor(result);
                if (evt != null)
                {
                    analyticsAction(evt.category, evt.action);
                }
            }
        }

        void Save()
        {
            PlayerPrefs.SetInt(PrefsKey, rated ? 1 : 0);
            PlayerPrefs.SetInt(SkippedTimesPrefsKey, skips);
            PlayerPrefs.Save();
        }

        void Load()
        {
            // Missing prefs read as 0, so a fresh install starts unrated with no skips.
            rated = PlayerPrefs.GetInt(PrefsKey) == 1;
            skips = PlayerPrefs.GetInt(SkippedTimesPrefsKey, 0);
        }

        public void SetConfigUrlOverride(string urlOverride)
        {
            AppRaterController.SetConfigUrlOverride(urlOverride);
        }

        public RaterShowResult GetDebugResultForTrigger(string trigger)
        {
            return AppRaterController.CanShowRaterForTrigger(trigger);
        }

        public string GetDebugString()
        {
            // Example: a limit of 3 with one skip shows "1/3", a limit of 0 shows "Not used", and
            // the -1 marker shows "Disabled (3)".
            return AppRaterController.GetDebugString() + "\nSkips to disable: " + (HasSkippedTooMuchTimes() ? "Disabled (" + MaxSkips + ")" : (MaxSkips > 0 ? skips + "/" + MaxSkips : "Not used"));
        }

        static string GetTag()
        {
            return "[StandardRater] ";
        }

        void OnApplicationPause(bool paused)
        {
            // Acts only on resume; clearing the flag means the return is reported once.
            if (!paused)
            {
                if (ratedHighAndMinimized)
                    ReportToAnalytics(RaterResult.CameBackAfterHigh);

                ratedHighAndMinimized = false;
            }
        }
    }
}
