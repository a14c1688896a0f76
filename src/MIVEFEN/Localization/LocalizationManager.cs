/*
 * Looks up display text by id in a tab-separated resource chosen by language. Korean and Japanese
 * systems get their own file; every other system, and any player with ForceEnglish on, gets
 * English. The table loads on first lookup and reloads whenever the current language differs from
 * the loaded one, so toggling ForceEnglish takes effect on the next call. An unknown id comes back
 * as the id itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVEFEN.Localization
{
    public static class LocalizationManager
    {
        private const string ForceEnglishPrefsKey = "ForceEnglish";
        private const string ResourceFolder = "Localization/";
        private const string DefaultLangId = "en";

        private static Dictionary<string, string> texts;
        private static string textsLangId;

        public static string SystemLangId
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Korean: return "ko";
                    case SystemLanguage.Japanese: return "jp";
                    default: return DefaultLangId;
                }
            }
        }

        public static bool ForceEnglish
        {
            get { return PlayerPrefs.GetInt(ForceEnglishPrefsKey, 0) == 1; }
            set
            {
                // The choice is saved at once so that it survives a restart.
                PlayerPrefs.SetInt(ForceEnglishPrefsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static string CurrentLangId
        {
            get { return ForceEnglish ? DefaultLangId : SystemLangId; }
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                string langId = CurrentLangId;
                // Only one language is kept, so switching back and forth rebuilds the table each
                // time.
                if (texts == null || textsLangId != langId)
                {
                    textsLangId = langId;
                    texts = new Dictionary<string, string>();
                    TextAsset asset = Resources.Load<TextAsset>(ResourceFolder + langId);
                    // A missing language file falls back to English. If that is missing too, the
                    // table stays empty and every lookup returns its id.
                    if (asset == null)
                        asset = Resources.Load<TextAsset>(ResourceFolder + DefaultLangId);
                    if (asset != null)
                        Parse(asset.text);
                }
                return texts;
            }
        }

        private static void Parse(string data)
        {
            foreach (string line in data.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                // Each line is id, tab, text; requiring tab > 0 skips lines with no tab or with an
                // empty id. The text keeps any further tabs, loses a trailing carriage return, and
                // turns each literal backslash-n into a line break. A repeated id keeps its last
                // line.
                if (tab > 0)
                    texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }

        public static bool Has(string id)
        {
            return id != null && Texts.ContainsKey(id);
        }

        public static string GetText(string id)
        {
            string text;
            if (id != null && Texts.TryGetValue(id, out text))
                return text;
            // An unknown id returns the id itself, so a missing entry shows on screen as its id; a
            // null id returns null.
            return id;
        }

        public static string GetText(string id, params string[] parameters)
        {
            string text = GetText(id);
            // Without parameters the text is returned as is, so braces in it need no escaping.
            // With parameters, string.Format fills {0}, {1} and so on, so "Lap {0}" with "3" gives
            // "Lap 3". A placeholder beyond the last parameter makes Format throw.
            if (text == null || parameters == null || parameters.Length == 0)
                return text;
            return string.Format(text, parameters);
        }
    }
}
