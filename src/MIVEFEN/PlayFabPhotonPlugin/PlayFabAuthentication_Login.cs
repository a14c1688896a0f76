/*
 * Runs PlayFab sign-in for a static partial class: it sets the title ID, creates accounts under
 * generated custom IDs, logs back in with the custom ID stored in PlayerPrefs, and tries a
 * priority list of login methods in order until one succeeds. Each asynchronous request carries
 * its callbacks in an object array passed as PlayFab custom data, and the matching success or fail
 * handler unpacks that array by position after checking its length. The public entry points check
 * internet reachability first and then whether Init has run. After a successful custom-ID login,
 * account details go into shared static fields and a "SetSessionTicket" cloud script must finish
 * before the caller hears of success. The read-only properties expose that shared state.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using MIVEFEN.PlayFabPhotonPlugin;
using UnityEngine;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    /// <summary>
    /// PlayFab Authentication
    /// </summary>
    public static partial class PlayFabAuthentication
    {
        /// <summary>
        /// Set user data
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="OnSuccess"></param>
        /// <param name="OnFail"></param>
		private static void SetUserData(LoginResult obj, CustomDataResult OnSuccess, CustomDataResult OnFail)
        {
            // Clears the identity fields first, so a result without account info leaves them null
            // instead of keeping the previous account's values. customId is not cleared here, so
            // it keeps its old value when CustomIdInfo is absent.
            Log("SetUserData");
            playFabId = null;
            userName = null;
            displayName = null;
            facebookInfo = null;
            // InfoResultPayload is only filled when the login request asked for combined info, as
            // LoginWithCustomID does with GetUserAccountInfo.
            if (obj.InfoResultPayload != null && obj.InfoResultPayload.AccountInfo != null)
            {
                playFabId = obj.InfoResultPayload.AccountInfo.PlayFabId;
                userName = obj.InfoResultPayload.AccountInfo.Username;
                if (obj.InfoResultPayload.AccountInfo.TitleInfo != null)
                {
                    displayName = obj.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;
                }
                if (obj.InfoResultPayload.AccountInfo.CustomIdInfo != null)
                {
                    customId = obj.InfoResultPayload.AccountInfo.CustomIdInfo.CustomId;
                    // Writes to the same PlayerPrefs key that LoginWithCustomID reads, so the next
                    // session can log back in with this ID.
                    PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID, customId);
                }
                if (obj.InfoResultPayload.AccountInfo.FacebookInfo != null)
                {
                    facebookInfo = new FacebookInfo()
                    {
                        facebookFullName = obj.InfoResultPayload.AccountInfo.FacebookInfo.FullName,
                        facebookID = obj.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId
                    };
                }
            }
            // Stored before the cloud script runs, so SessionTicket is readable even if that
            // script later fails.
            sessionTicket = obj.SessionTicket;
            // The custom data array must keep this order: [0] the login's own custom data, [1]
            // OnSuccess, [2] OnFail. Both handlers below check for length 3 and read it by these
            // positions.
            PlayFabHelper.ExecuteCloudScript("SetSessionTicket", new Dictionary<string, object>(), SetSessionTicketWithUserDataSuccess, SetSessionTicketWithUserDataFail, new object[] { obj.CustomData, OnSuccess, OnFail });
        }

        /// <summary>
        /// Set session ticket success
        /// </summary>
        /// <param name="obj"></param>
        private static void SetSessionTicketWithUserDataSuccess(object value, object customData)
        {
            Log("SetSessionTicketWithUserDataSuccess");
            // A null custom data casts to null and is skipped by the length check. Any value that
            // is not an object[] throws InvalidCastException.
            object[] customDataVar = (object[])customData;
            if (customDataVar != null && customDataVar.Length == 3)
            {
                CustomDataResult OnSuccess = (CustomDataResult)customDataVar[1];
                if (OnSuccess != null)
                {
                    // Hands back element 0, the custom data of the original login request (for
                    // example {OnSuccess, OnFail} from LoginWithCustomID), so the next handler can
                    // find its own callbacks.
                    OnSuccess.Invoke(customDataVar[0]);
                }
            }
        }

        /// <summary>
        /// Set session ticket fail
        /// </summary>
        /// <param name="obj"></param>
        private static void SetSessionTicketWithUserDataFail(ErrorType errorType, string msg, object customData)
        {
            // errorType and msg are only logged. The fail callback receives just the original
            // login's custom data.
            Log("SetSessionTicketWithUserDataFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] customDataVar = (object[])customData;
            if (customDataVar != null && customDataVar.Length == 3)
            {
                CustomDataResult OnFail = (CustomDataResult)customDataVar[2];
                if (OnFail != null)
                {
                    OnFail.Invoke(customDataVar[0]);
                }
            }
        }

        /// <summary>
        /// Is the plugin initialized
        /// </summary>
        public static bool Initialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="appID"></param>
        public static void Init(string appID)
        {
            // Sets the global title ID used by later PlayFab calls. CreateAccount and
            // LoginWithCustomID also copy it into their requests.
            PlayFab.PlayFabSettings.TitleId = appID;
            // CreateAccount, LoginWithCustomID and LoginWithCustomData report PluginNotInitialized
            // until this flag is set.
            initialized = true;
            PlayFabPluginSettings.MaxRequestTime = 180f;
            Log("Init - " + appID);
        }

        /// <summary>
        /// Get CloudScript versions
        /// </summary>
        /// <param name="OnSucces"></param>
        /// <param name="OnFail"></param>
        public static void GetCloudScriptVersions(EmptyResult OnSucces = null, Error OnFail = null)
        {
            // Unlike the login methods, this call checks neither reachability nor initialization.
            // It asks for the single title data key "cloudScriptVersions" and passes the callbacks
            // as {OnSucces, OnFail}.
            PlayFab.PlayFabClientAPI.GetTitleData(new GetTitleDataRequest
            {
                Keys = new List<string>()
                {
                    "cloudScriptVersions"
                }
            }, GetCloudScriptVersionsSuccess,
                GetCloudScriptVersionsFail, new object[]
            {
                OnSucces,
                OnFail
            });
        }

        /// <summary>
        /// Get CloudScript versions success
        /// </summary>
        /// <param name="obj"></param>
        private static void GetCloudScriptVersionsSuccess(GetTitleDataResult obj)
        {
            Log("GetCloudScriptVersionsSuccess");
            object[] customData = (object[])obj.CustomData;
            if (customData != null && customData.Length == 2)
            {
                EmptyResult OnSuccess = (EmptyResult)customData[0];
                // Cleared before refilling, so if the key is missing from title data the version
                // table ends up empty instead of keeping earlier values.
                PlayFabHelper.cloudScriptVersions.Clear();
                if (obj.Data.ContainsKey("cloudScriptVersions"))
                {
                    // The title data value is parsed as a JSON object of name to integer. For
                    // example {"A": 2}, where A is a ScriptType member, stores version 2 under
                    // ScriptType.A.
                    var dictionary = LitJson.JsonMapper.ToObject<Dictionary<string, int>>(obj.Data["cloudScriptVersions"]);
                    foreach (KeyValuePair<string, int> keyValue in dictionary)
                    {
                        // Enum.Parse throws on a name that is not a ScriptType member. That
                        // exception ends the handler before OnSuccess is invoked.
                        PlayFabHelper.cloudScriptVersions.Add((ScriptType)Enum.Parse(typeof(ScriptType), keyValue.Key), keyValue.Value);
                    }
                }
                if (OnSuccess != null)
                {
                    OnSuccess.Invoke();
                }
            }
        }

        /// <summary>
        /// Get CloudScript versions fail
        /// </summary>
        /// <param name="obj"></param>
        private static void GetCloudScriptVersionsFail(PlayFab.PlayFabError obj)
        {
            // Element 1 of the {OnSucces, OnFail} array is the fail callback. It receives
            // ErrorType.PlayFab with PlayFab's message.
            Log("GetCloudScriptVersionsFail - " + obj.ErrorMessage);
            object[] customData = (object[])obj.CustomData;
            if (customData != null && customData.Length == 2)
            {
                Error OnFail = (Error)customData[1];
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.PlayFab, obj.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Create account
        /// </summary>
        /// <param name="OnSuccess"></param>
		/// <param name="OnFail"></param>
		public static void CreateAccount(StringResult OnSuccess, Error OnFail)
        {
            Log("Create Account");
            // Reachability is checked before initialization, so an offline, uninitialized plugin
            // reports InternetNotReachable. Both early failures pass an empty message.
            if (PlayFabHelper.InternetReachability)
            {
                if (initialized)
                {
                    // The ID is a local timestamp in yyyyMMddHHmmssfff form followed by 10 to 20
                    // random characters. With a four-digit year that gives 27 to 37 characters.
                    string randomID = GetDate() + RandomString();
                    Log("Custom ID - " + randomID);
                    // With CreateAccount = true, PlayFab logs in and creates the account if the ID
                    // is new. NewlyCreated in the result tells the two cases apart.
                    PlayFab.PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
                    {
                        TitleId = PlayFab.PlayFabSettings.TitleId,
                        CustomId = randomID,
                        CreateAccount = true
                    }, CreateAccountSuccess, CreateAccountFail, new object[] { randomID, OnSuccess, OnFail });
                }
                else
                {
                    if (OnFail != null)
                    {
                        OnFail.Invoke(ErrorType.PluginNotInitialized, string.Empty);
                    }
                }
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.InternetNotReachable, string.Empty);
                }
            }
        }

        /// <summary>
        /// Create account success
        /// </summary>
        /// <param name="obj"></param>
        private static void CreateAccountSuccess(LoginResult obj)
        {
            Log("CreateAccountSuccess, NewlyCreated - " + obj.NewlyCreated);
            // Only facebookInfo and playFabId are touched on this path. userName, displayName,
            // customId and sessionTicket keep whatever they held before.
            facebookInfo = null;
            object[] customDataVar = (object[])(obj.CustomData);
            if (customDataVar != null && customDataVar.Length == 3)
            {
                string randomID = (string)customDataVar[0];
                StringResult OnSuccess = (StringResult)customDataVar[1];
                Error OnFail = (Error)customDataVar[2];
                // If the ID already belonged to an account, PlayFab still logged in, but this path
                // reports failure, saves nothing and leaves loggedIn unchanged.
                if (obj.NewlyCreated)
                {
                    loggedIn = true;
                    playFabId = obj.PlayFabId;
                    // Saving the generated ID lets LoginWithCustomID reuse it later. No cloud
                    // script runs on this path, so sessionTicket is not set.
                    PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID, randomID);
                    if (OnSuccess != null)
                    {
                        OnSuccess.Invoke(randomID);
                    }                        
                }
                else
                {
                    if (OnFail != null)
                    {
                        OnFail.Invoke(ErrorType.Other, "Account already created");
                    }
                }
            }
        }

        /// <summary>
        /// Create account fail
        /// </summary>
        /// <param name="obj"></param>
        private static void CreateAccountFail(PlayFab.PlayFabError obj)
        {
            Log("CreateAccountFail - " + obj.ErrorMessage);
            object[] customDataVar = (object[])(obj.CustomData);
            if (customDataVar != null && customDataVar.Length == 3)
            {
                Error OnFail = (Error)customDataVar[2];
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.PlayFab, obj.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Random string
        /// </summary>
        /// <returns></returns>
        private static string RandomString()
        {
            // The upper bound of the integer Range is exclusive, so the string is 10 to 20
            // characters long.
            int random = UnityEngine.Random.Range(10, 21);
            string randomString = string.Empty;
            // 62 symbols: 26 upper-case letters, 26 lower-case letters and 10 digits.
            string alphanum = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnoprqstuvwxyz0123456789";
            int rndLength = alphanum.Length;
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < random; i++)
                {
                    rng.GetBytes(buffer);
                    // Each character comes from four cryptographic random bytes read as a uint,
                    // taken modulo 62. For example, a value of 130 gives 130 % 62 = 6, which is
                    // 'G'.
                    randomString += alphanum[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)rndLength)];
                }
            }
            return randomString;
        }

        /// <summary>
        /// Get date to create a random account
        /// </summary>
        /// <returns>date</returns>
        public static string GetDate()
        {
            string rndDate = string.Empty;
            // Uses local time, so the prefix follows the device's time zone.
            DateTime now = DateTime.Now;
            rndDate += now.Year;
            // Month, day, hour, minute and second are padded to two digits, so each field has a
            // fixed width. The year is appended unpadded.
            if (now.Month < 10)
            {
                rndDate += "0";
            }
            rndDate += now.Month;
            if (now.Day < 10)
            {
                rndDate += "0";
            }
            rndDate += now.Day;
            if (now.Hour < 10)
            {
                rndDate += "0";
            }
            rndDate += now.Hour;
            if (now.Minute < 10)
            {
                rndDate += "0";
            }
            rndDate += now.Minute;
            if (now.Second < 10)
            {
                rndDate += "0";
            }
            rndDate += now.Second;
            // Milliseconds are padded to three digits: 7 becomes "007", 45 becomes "045", and 123
            // stays "123".
            if (now.Millisecond < 10)
            {
                rndDate += "00";
            }
            else if (now.Millisecond < 100)
            {
                rndDate += "0";
            }
            rndDate += now.Millisecond;
            return rndDate;
        }

        /// <summary>
        /// Login with the saved custom ID
        /// </summary>
        /// <param name="OnSuccess"></param>
		/// <param name="OnFail"></param>
		public static void LoginWithCustomID(EmptyResult OnSuccess, Error OnFail)
        {
            Log("LoginWithCustomID");
            if (PlayFabHelper.InternetReachability)
            {
                if (initialized)
                {
                    // GetString returns an empty string when the key was never written. That
                    // happens when neither CreateAccountSuccess nor SetUserData has saved an ID.
                    string lastAccountSaved = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID);
                    if (!string.IsNullOrEmpty(lastAccountSaved))
                    {
                        // GetUserAccountInfo makes the result carry AccountInfo, which SetUserData
                        // reads for the ID, names and Facebook data. CreateAccount = true means an
                        // ID that no longer maps to an account gets a fresh one.
                        PlayFab.PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
                        {
                            TitleId = PlayFab.PlayFabSettings.TitleId,
                            CustomId = lastAccountSaved,
                            CreateAccount = true,
                            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
                            {
                                GetUserAccountInfo = true
                            }
                        }, LoginWithCustomIDSuccess, LoginWithCustomIDFail, new object[] { OnSuccess, OnFail });
                    }
                    else
                    {
                        if (OnFail != null)
                        {
                            // Nothing is saved yet, so the caller has to run CreateAccount first.
                            OnFail.Invoke(ErrorType.NoAccountSaved, string.Empty);
                        }
                    }
                }
                else
                {
                    if (OnFail != null)
                    {
                        OnFail.Invoke(ErrorType.PluginNotInitialized, string.Empty);
                    }
                }
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.InternetNotReachable, string.Empty);
                }
            }
        }

        /// <summary>
        /// Login with custom ID success
        /// </summary>
        /// <param name="obj"></param>
        private static void LoginWithCustomIDSuccess(LoginResult obj)
        {
            Log("LoginWithCustomIDSuccess");
            // loggedIn is not set yet. It changes only after the SetSessionTicket cloud script
            // reports back through SetUserData.
            SetUserData(obj, SetUserDataCustomIDSuccess, SetUserDataCustomIDFail);
        }

        /// <summary>
        /// Set user data success
        /// </summary>
        /// <param name="customData"></param>
        private static void SetUserDataCustomIDSuccess(object customData)
        {
            Log("SetUserDataCustomIDSuccess, name - " + Name);
            // loggedIn is set before the custom data is checked, so it becomes true even when no
            // callbacks were passed along.
            loggedIn = true;
            object[] customDataVar = (object[])customData;
            // Length 2 matches the {OnSuccess, OnFail} array built in LoginWithCustomID and passed
            // back as element 0 by the session-ticket handler.
            if (customData != null && customDataVar.Length == 2)
            {
                EmptyResult OnSuccess = (EmptyResult)customDataVar[0];
                if (OnSuccess != null)
                {
                    OnSuccess.Invoke();
                }
            }
        }

        /// <summary>
        /// Set user data fail
        /// </summary>
        /// <param name="customData"></param>
        private static void SetUserDataCustomIDFail(object customData)
        {
            Log("SetUserDataCustomIDFail");
            // The PlayFab login itself succeeded, but a failed cloud script still counts as not
            // logged in. The caller gets a fixed message instead of the script's error.
            loggedIn = false;
            object[] customDataVar = (object[])customData;
            if (customData != null && customDataVar.Length == 2)
            {
                Error OnFail = (Error)customDataVar[1];
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.PlayFab, "Set session ticket fail.");
                }
            }
        }

        /// <summary>
        /// Login with custom ID fail
        /// </summary>
        /// <param name="obj"></param>
        private static void LoginWithCustomIDFail(PlayFab.PlayFabError obj)
        {
            Log("LoginWithCustomIDFail - " + obj.ErrorMessage);
            object[] customData = (object[])(obj.CustomData);
            if (customData != null && customData.Length == 2)
            {
                // Element 1 of the {OnSuccess, OnFail} array is the caller's fail callback.
                Error OnLoginWithCustomIDFail = (Error)customData[1];
                if (OnLoginWithCustomIDFail != null)
                {
                    OnLoginWithCustomIDFail.Invoke(ErrorType.PlayFab, obj.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Login with custom data
        /// </summary>
        /// <param name="loginPriority"></param>
        /// <param name="OnSuccess"></param>
		/// <param name="OnFail"></param>
		public static void LoginWithCustomData(List<LoginData> loginPriority, AccountTypeResult OnSuccess, Error OnFail)
        {
            Log("LoginWithCustomData");
            if (PlayFabHelper.InternetReachability)
            {
                if (initialized)
                {
					// A null list is rejected here. An empty list reaches the overload with index
					// 0 and fails at once with the generic message.
					if (loginPriority != null)
					{
						LoginWithCustomData(loginPriority, 0, OnSuccess, OnFail);
					}
					else
					{
						if (OnFail != null)
						{
							OnFail.Invoke(ErrorType.Other, "Login priority not set");
						}
					}
                }
                else
                {
                    if (OnFail != null)
                    {
                        OnFail.Invoke(ErrorType.PluginNotInitialized, string.Empty);
                    }
                }
            }
            else
            {
                if (OnFail != null)
                {
                    OnFail.Invoke(ErrorType.InternetNotReachable, string.Empty);
                }
            }
        }

        /// <summary>
        /// Tries the entry at index, one at a time. parameters carries the list, the index and the
        /// caller's callbacks through each per-type login, so the shared fail handler can move on
        /// to the next entry.
        /// </summary>
        private static void LoginWithCustomData(List<LoginData> loginPriority, int index, AccountTypeResult OnLoginWithCustomDataSuccess, Error OnLoginWithCustomDataFail)
        {
            if (index < loginPriority.Count)
            {
                // Order [list, index, success, fail] is what OnLoginCustomDataSuccess and
                // OnLoginCustomDataFail read back by position.
                object[] parameters = new object[] { loginPriority, index, OnLoginWithCustomDataSuccess, OnLoginWithCustomDataFail };
                // Each entry is cast to the subclass that matches its Type. A Type that disagrees
                // with the entry's real class throws InvalidCastException. An AccountType with no
                // case here starts no request and invokes neither callback.
                switch (loginPriority[index].Type)
                {
                    case (AccountType.AndroidDeviceID):
                        AndroidDeviceLoginData androidDeviceLoginData = (AndroidDeviceLoginData)loginPriority[index];
						LoginWithAndroidDeviceID(androidDeviceLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
                        break;

					case (AccountType.CustomID):
						CustomIDLoginData customIDLoginData = (CustomIDLoginData)loginPriority[index];
						LoginWithCustomID(customIDLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.EmailAddress):
                        EmailAddressLoginData emailAddressLoginData = (EmailAddressLoginData)loginPriority[index];
						LoginWithEmailAddress(emailAddressLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.Facebook):
						FacebookLoginData facebookLoginData = (FacebookLoginData)loginPriority[index];
						LoginWithFacebook(facebookLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.GameCenter):
						GameCenterLoginData gameCenterLoginData = (GameCenterLoginData)loginPriority[index];
						LoginWithGameCenter(gameCenterLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.GoogleAccount):
						GoogleAccountLoginData googleAccountLoginData = (GoogleAccountLoginData)loginPriority[index];
						LoginWithGoogleAccount(googleAccountLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.IOSDeviceID):
						IOSDeviceLoginData iOSDeviceLoginData = (IOSDeviceLoginData)loginPriority[index];
						LoginWithIOSDeviceID(iOSDeviceLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.Kongregate):
						KongregateLoginData kongregateLoginData = (KongregateLoginData)loginPriority[index];
						LoginWithKongregate(kongregateLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.PlayFab):
						PlayFabLoginData playFabLoginData = (PlayFabLoginData)loginPriority[index];
						LoginWithPlayFab(playFabLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.Steam):
						SteamLoginData steamLoginData = (SteamLoginData)loginPriority[index];
						LoginWithSteam(steamLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;

					case (AccountType.Twitch):
						TwitchLoginData twitchLoginData = (TwitchLoginData)loginPriority[index];
						LoginWithTwitch(twitchLoginData, OnLoginCustomDataSuccess, OnLoginCustomDataFail, parameters);
						break;
                }
            }
            else
            {
				// Reached once every entry has failed. For a two-entry list, index 0 fails, then
				// index 1 fails, and index 2 equals Count.
				if (OnLoginWithCustomDataFail != null)
				{
					OnLoginWithCustomDataFail.Invoke(ErrorType.Other, "Non custom data succeeded");
				}
            }
        }

        /// <summary>
        /// On login custom data success
        /// </summary>
        /// <param name="customData"></param>
		private static void OnLoginCustomDataSuccess(AccountType linkType, object customData = null)
        {
            // Name reflects whatever identity fields the successful per-type login filled in.
            Log("OnLoginCustomDataSuccess - " + linkType.ToString() + ", Name - " + Name);
            object[] customDataVar = (object[])customData;
            // Assumes custom data is the four-element array. Null would throw
            // NullReferenceException on Length.
            if (customDataVar.Length == 4)
            {
                // Only element 2 is used; the caller learns which account type worked.
                AccountTypeResult OnSuccess = (AccountTypeResult)customDataVar[2];
				if (OnSuccess != null)
				{
					OnSuccess.Invoke(linkType);
				}
            }
        }

        /// <summary>
        /// On login custom data fail
        /// </summary>
        /// <param name="obj"></param>
		private static void OnLoginCustomDataFail(AccountType linkType, ErrorType errorType, string msg, object customData = null)
        {
            // Each entry's failure is only logged here. The caller never sees these messages, only
            // the final generic one.
            Log("OnLoginCustomDataFail - " + linkType.ToString() + ", " + errorType.ToString() + ", " + msg);
            object[] customDataVar = (object[])customData;
            if (customDataVar.Length == 4)
            {
                List<LoginData> loginPriority = (List<LoginData>)(customDataVar[0]);
                int index = (int)(customDataVar[1]);
                AccountTypeResult OnLoginWithCustomSuccess = (AccountTypeResult)(customDataVar[2]);
                Error OnLoginWithCustomFail = (Error)(customDataVar[3]);
                // Moves on to the next entry. The chain of asynchronous callbacks walks the list
                // one login at a time.
                LoginWithCustomData(loginPriority, index + 1, OnLoginWithCustomSuccess, OnLoginWithCustomFail);
            }
        }

        /// <summary>
        /// Log out
        /// </summary>
        internal static void LogOut()
        {
            // Only the flag is cleared. Identity fields, the session ticket and the saved custom
            // ID remain, so LoginWithCustomID can sign back in.
            loggedIn = false;
        }

        /// <summary>
        /// Is player logged in
        /// </summary>
        public static bool LoggedIn
        {
            // Both flags must be true, so this stays false before Init even if loggedIn was set.
            get { return initialized && loggedIn; }
        }

        /// <summary>
        /// Player name
        /// </summary>
        public static string Name
        {
            get
            {
                // Falls back in order: display name, then username, then PlayFab ID, then an empty
                // string. With displayName null and userName "abc", the result is "abc".
                if (!string.IsNullOrEmpty(displayName))
                {
                    return displayName;
                }
                if (!string.IsNullOrEmpty(userName))
                {
                    return userName;
                }
                if (!string.IsNullOrEmpty(playFabId))
                {
                    return playFabId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Player ID
        /// </summary>
        public static string PlayFabId
        {
            get { return playFabId; }
        } 

        /// <summary>
        /// Player Custom ID
        /// </summary>
        public static string CustomId
        {
            // Set only by SetUserData from the login result's CustomIdInfo. CreateAccountSuccess
            // does not update it.
            get { return customId; }
        }

        /// <summary>
        /// Player session ticket
        /// </summary>
        public static string SessionTicket
        {
            get { return sessionTicket; }
        }

        /// <summary>
        /// Player Facebook info
        /// </summary>
        public static FacebookInfo? FacebookInfo
        {
            // Null when the last SetUserData found no Facebook info, and also after
            // CreateAccountSuccess clears it.
            get { return facebookInfo; }
        }
    }
}
