/*
 * Holds an access token with its expiry time and stores both in PlayerPrefs. A saved token is
 * returned only while it is still valid.
 */
using UnityEngine;

namespace MIVEFEN.GoogleDriveAccess
{
    public class AccessTokenInfo
    {
        public AccessTokenInfo(string token, System.DateTime expirationDate)
        {
            Token = token;
            ExpirationDate = expirationDate;
        }

        public string Token { get; private set; }
        public System.DateTime ExpirationDate { get; private set; }
        /// <summary>
        /// Seconds left until expiry, truncated and clamped at 0: 90.7 seconds left gives 90, and
        /// an expired token gives 0.
        /// </summary>
        public int ExpirationSeconds { get { return Mathf.Max((int)(ExpirationDate - System.DateTime.Now).TotalSeconds, 0); } }

        const string TokenPrefsKey = "AccessToken";
        const string TokenExpPrefsKey = "AccessTokenExp";

        public void SaveToPrefs()
        {
            PlayerPrefs.SetString(TokenPrefsKey, Token);

            // Stored as tick-count text; new DateTime(ticks) in GetFromPrefs rebuilds the instant
            // without its DateTimeKind.
            PlayerPrefs.SetString(TokenExpPrefsKey, ExpirationDate.Ticks.ToString());
            PlayerPrefs.Save();
        }

        public static AccessTokenInfo GetFromPrefs()
        {
            string token = PlayerPrefs.GetString(TokenPrefsKey);
            string expiration = PlayerPrefs.GetString(TokenExpPrefsKey);
            // No token means null. With a token present, a missing or non-numeric expiry makes
            // long.Parse throw. An expired token returns null but stays in prefs until
            // ClearFromPrefs.
            if (!string.IsNullOrEmpty(token))
            {
                long ticks = long.Parse(expiration);

                var date = new System.DateTime(ticks);
                if (date > System.DateTime.Now)
                    return new AccessTokenInfo(token, date);
            }
            return null;
        }

        public static void ClearFromPrefs()
        {
            PlayerPrefs.DeleteKey(TokenPrefsKey);
            PlayerPrefs.DeleteKey(TokenExpPrefsKey);
        }
    }
}
