/*
 * Logs a player into PlayFab through the provider a LoginData value names, sends password-recovery
 * emails and starts account linking. LoginWithCustomData checks reachability and initialization,
 * unboxes the data by Type and calls the matching private LoginWith method. That method validates
 * the required fields and sends one PlayFab request carrying a four-element array: account type,
 * success callback, fail callback and caller data. A successful login passes through SetUserData
 * before loggedIn is set and success is reported. Failures return through OnLoginFail or
 * SetUserDataFail. The caller's EmptyResult and Error travel as a two-element array in the
 * caller-data slot.
 */
using PlayFab;
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.SharedModels;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static partial class PlayFabAuthentication
    {
        /// <summary>
        /// Reachability is checked before initialization, so an offline device reports
        /// InternetNotReachable even when the plugin is also uninitialized. Neither check throws.
        /// Each one reports through OnFail only when OnFail is non-null.
        /// </summary>
        public static void LoginWithCustomData(LoginData loginData, EmptyResult OnSuccess, Error OnFail)
        {
            Log("LoginWithCustomData, loginType - " + loginData.Type);
            if (PlayFabHelper.InternetReachability)
            {
                if (initialized)
                {
                    // The caller's callbacks are wrapped so the per-provider methods, which use
                    // the AuthenticationSuccess and AuthenticationFail signatures, can pass them
                    // back unchanged as caller data. Index 0 is OnSuccess and index 1 is OnFail.
                    // The OnLoginSingleCustomData handlers rely on this order and on a length of
                    // exactly two.
                    object[] customData = new object[2] { OnSuccess, OnFail };
                    // Each case unboxes to the struct that matches Type, so a LoginData whose Type
                    // differs from its real struct throws InvalidCastException here. A Type
                    // outside the listed cases matches no branch, and neither callback is called.
                    switch (loginData.Type)
                    {
                        // Trace for an EmailAddressLoginData. The EmailAddress case calls
                        // LoginWithEmailAddress, which sends { EmailAddress,
                        // OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, [OnSuccess,
                        // OnFail] }. After SetUserData succeeds, SetUserDataSuccess calls
                        // OnLoginSingleCustomDataSuccess(EmailAddress, [OnSuccess, OnFail]), and
                        // that calls OnSuccess.
                        case AccountType.AndroidDeviceID:
                            AndroidDeviceLoginData androidDeviceLoginData = (AndroidDeviceLoginData)loginData;
                            LoginWithAndroidDeviceID(androidDeviceLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.CustomID:
                            CustomIDLoginData customIDLoginData = (CustomIDLoginData)loginData;
                            LoginWithCustomID(customIDLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.EmailAddress:
                            EmailAddressLoginData emailAddressLoginData = (EmailAddressLoginData)loginData;
                            LoginWithEmailAddress(emailAddressLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.Facebook:
                            FacebookLoginData facebookLoginData = (FacebookLoginData)loginData;
                            LoginWithFacebook(facebookLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.GameCenter:
                            GameCenterLoginData gameCenterLoginData = (GameCenterLoginData)loginData;
                            LoginWithGameCenter(gameCenterLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.GoogleAccount:
                            GoogleAccountLoginData googleAccountLoginData = (GoogleAccountLoginData)loginData;
                            LoginWithGoogleAccount(googleAccountLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.IOSDeviceID:
                            IOSDeviceLoginData iosDeviceLoginData = (IOSDeviceLoginData)loginData;
                            LoginWithIOSDeviceID(iosDeviceLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.Kongregate:
                            KongregateLoginData kongregateLoginData = (KongregateLoginData)loginData;
                            LoginWithKongregate(kongregateLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.PlayFab:
                            PlayFabLoginData playFabLoginData = (PlayFabLoginData)loginData;
                            LoginWithPlayFab(playFabLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.Steam:
                            SteamLoginData steamLoginData = (SteamLoginData)loginData;
                            LoginWithSteam(steamLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                        case AccountType.Twitch:
                            TwitchLoginData twitchLoginData = (TwitchLoginData)loginData;
                            LoginWithTwitch(twitchLoginData, OnLoginSingleCustomDataSuccess, OnLoginSingleCustomDataFail, customData);
                            break;
                    }
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.PluginNotInitialized, string.Empty);
                }
            }
            else
            {
                if (OnFail != null)
                    OnFail(ErrorType.InternetNotReachable, string.Empty);
            }
        }

        /// <summary>
        /// Runs after both the provider login and SetUserData succeed. customData is the
        /// two-element array from LoginWithCustomData. Only an array of exactly length two reaches
        /// the caller's EmptyResult.
        /// </summary>
        private static void OnLoginSingleCustomDataSuccess(AccountType linkType, object customData)
        {
            Log("OnLoginSingleCustomDataSuccess - " + linkType.ToString());
            object[] objects = (object[])customData;
            if (objects.Length == 2)
            {
                EmptyResult _OnSuccess = (EmptyResult)objects[0];
                if (_OnSuccess != null)
                    _OnSuccess();
            }
        }

        /// <summary>
        /// Receives either a local InvalidParams rejection or a PlayFab failure. The provider type
        /// is logged but not passed on, so the caller's Error sees only the error type and the
        /// message.
        /// </summary>
        private static void OnLoginSingleCustomDataFail(AccountType linkType, ErrorType errorType, string msg, object customData)
        {
            Log("OnLoginSingleCustomDataFail - " + linkType.ToString() + ", " + errorType.ToString() + ", " + msg);
            object[] objects = (object[])customData;
            if (objects.Length == 2)
            {
                Error _OnFail = (Error)objects[1];
                if (_OnFail != null)
                    _OnFail(errorType, msg);
            }
        }

        /// <summary>
        /// Pattern for the provider methods below. An empty required field fails at once with
        /// InvalidParams and the caller's own data, with no network call; otherwise one PlayFab
        /// request is sent. Only this method gives customData a default of null, and the handlers
        /// pass that null through unchanged.
        /// </summary>
        private static void LoginWithAndroidDeviceID(AndroidDeviceLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData = null)
        {
            Log("LoginWithAndroidDeviceID - " + data.deviceID);
            if (!string.IsNullOrEmpty(data.deviceID))
            {
                // CreateAccount false makes an unknown id fail the login instead of creating a new
                // PlayFab player. GetUserAccountInfo asks PlayFab to include account info in the
                // LoginResult that goes to SetUserData.
                LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    AndroidDeviceId = data.deviceID,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                // Every handler below reads this layout: 0 account type, 1 success callback, 2
                // fail callback, 3 caller data. OnLoginFail reads it back from the error's
                // CustomData. Handlers require a length above two before indexing and above three
                // before taking the caller data.
                PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.AndroidDeviceID, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.AndroidDeviceID, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// Same flow as the Android login, keyed on a non-empty customID.
        /// </summary>
        private static void LoginWithCustomID(CustomIDLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithCustomID - " + data.customID);
            if (!string.IsNullOrEmpty(data.customID))
            {
                LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    CustomId = data.customID,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.CustomID, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.CustomID, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// Requires both email and password. Unlike the id-based logins, this request sets no
        /// CreateAccount flag.
        /// </summary>
        private static void LoginWithEmailAddress(EmailAddressLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithEmailAddress - " + data.email);
            if (!string.IsNullOrEmpty(data.email) && !string.IsNullOrEmpty(data.password))
            {
                LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    Email = data.email,
                    Password = data.password,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.EmailAddress, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.EmailAddress, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// Only checks that the token is non-empty. PlayFab decides whether the token is valid, and
        /// a rejection arrives through OnLoginFail.
        /// </summary>
        private static void LoginWithFacebook(FacebookLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithFacebook");
            if (!string.IsNullOrEmpty(data.accessToken))
            {
                LoginWithFacebookRequest request = new LoginWithFacebookRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    AccessToken = data.accessToken,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithFacebook(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.Facebook, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.Facebook, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// An empty playerID fails locally with InvalidParams; a non-empty one is sent as PlayerId.
        /// </summary>
        private static void LoginWithGameCenter(GameCenterLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithGameCenter - " + data.playerID);
            if (!string.IsNullOrEmpty(data.playerID))
            {
                LoginWithGameCenterRequest request = new LoginWithGameCenterRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    PlayerId = data.playerID,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithGameCenter(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.GameCenter, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.GameCenter, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        private static void LoginWithGoogleAccount(GoogleAccountLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithGoogleAccount");
            if (!string.IsNullOrEmpty(data.accessToken))
            {
                // The value held in accessToken is sent as PlayFab's ServerAuthCode, so callers
                // must put a Google server auth code in that field.
                LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    ServerAuthCode = data.accessToken,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithGoogleAccount(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.GoogleAccount, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.GoogleAccount, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// Same flow keyed on deviceID, which is sent as DeviceId.
        /// </summary>
        private static void LoginWithIOSDeviceID(IOSDeviceLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithIOSDeviceID - " + data.deviceID);
            if (!string.IsNullOrEmpty(data.deviceID))
            {
                LoginWithIOSDeviceIDRequest request = new LoginWithIOSDeviceIDRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    DeviceId = data.deviceID,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithIOSDeviceID(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.IOSDeviceID, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.IOSDeviceID, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// The Kongregate id and the auth ticket must both be non-empty; if either is missing, the
        /// call fails with InvalidParams before any request.
        /// </summary>
        private static void LoginWithKongregate(KongregateLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithKongregate - " + data.kongregateID);
            if (!string.IsNullOrEmpty(data.kongregateID) && !string.IsNullOrEmpty(data.authTicket))
            {
                LoginWithKongregateRequest request = new LoginWithKongregateRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    KongregateId = data.kongregateID,
                    AuthTicket = data.authTicket,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithKongregate(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.Kongregate, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.Kongregate, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        /// <summary>
        /// Username-and-password login. Like the email login, it sets no CreateAccount flag and
        /// needs both fields non-empty.
        /// </summary>
        private static void LoginWithPlayFab(PlayFabLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithPlayFab - " + data.userName);
            if (!string.IsNullOrEmpty(data.userName) && !string.IsNullOrEmpty(data.password))
            {
                LoginWithPlayFabRequest request = new LoginWithPlayFabRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    Username = data.userName,
                    Password = data.password,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithPlayFab(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.PlayFab, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.PlayFab, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        private static void LoginWithSteam(SteamLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithSteam");
            // Only checks that steamTicket is non-empty before the ticket is sent to PlayFab.
            if (!string.IsNullOrEmpty(data.steamTicket))
            {
                LoginWithSteamRequest request = new LoginWithSteamRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = false,
                    SteamTicket = data.steamTicket,
                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                    {
                        GetUserAccountInfo = true
                    }
                };
                PlayFabClientAPI.LoginWithSteam(request, OnLoginSuccess, OnLoginFail, new object[4] { AccountType.Steam, OnSuccess, OnFail, customData });
            }
            else
            {
                if (OnFail != null)
                    OnFail(AccountType.Steam, ErrorType.InvalidParams, string.Empty, customData);
            }
        }

        private static void LoginWithTwitch(TwitchLoginData data, AuthenticationSuccess OnSuccess,
            AuthenticationFail OnFail, object customData)
        {
            Log("LoginWithTwitch");
            if (OnFail != null)
                OnFail(AccountType.Twitch, ErrorType.Other, "In next PF unity package", customData);
        }

        /// <summary>
        /// Success is not reported yet. The result goes through SetUserData first, and only
        /// SetUserDataSuccess sets loggedIn and calls the caller back.
        /// </summary>
        private static void OnLoginSuccess(LoginResult obj)
        {
            Log("OnLoginSuccess");
            SetUserData(obj, SetUserDataSuccess, SetUserDataFail);
        }

        /// <summary>
        /// Sets loggedIn before looking at customData, so the flag is true even when no callback is
        /// found. Reads index 1 as the success callback and index 3, if present, as the caller
        /// data. For LoginWithCustomData, that caller data is the two-element callback array.
        /// </summary>
        private static void SetUserDataSuccess(object customData)
        {
            Log("SetUserDataCustomIDSuccess, name - " + Name);
            loggedIn = true;
            object[] objects = (object[])customData;
            if (customData != null && objects.Length > 2)
            {
                AccountType accType = (AccountType)objects[0];
                AuthenticationSuccess _OnSuccess = (AuthenticationSuccess)objects[1];
                if (_OnSuccess != null)
                {
                    object _customData = null;
                    // A three-element array still triggers the callback, with null as the caller
                    // data.
                    if (objects.Length > 3)
                        _customData = objects[3];
                    _OnSuccess(accType, _customData);
                }
            }
        }

        /// <summary>
        /// Clears loggedIn and reports ErrorType.PlayFab with a fixed message through the fail
        /// callback at index 2, even though the PlayFab login itself succeeded.
        /// </summary>
        private static void SetUserDataFail(object customData)
        {
            Log("SetUserDataCustomIDFail");
            loggedIn = false;
            object[] objects = (object[])customData;
            if (objects != null && objects.Length > 2)
            {
                AccountType accType = (AccountType)objects[0];
                AuthenticationFail _OnFail = (AuthenticationFail)objects[2];
                if (_OnFail != null)
                {
                    object _customData = null;
                    if (objects.Length > 3)
                        _customData = objects[3];
                    _OnFail(accType, ErrorType.PlayFab, "Set session ticket fail.", _customData);
                }
            }
        }

        /// <summary>
        /// Handles a failed PlayFab login. Reads the four-element array from obj.CustomData and
        /// forwards PlayFab's ErrorMessage with ErrorType.PlayFab. A null or too-short array means
        /// no callback is made, and loggedIn is not changed here.
        /// </summary>
        private static void OnLoginFail(PlayFabError obj)
        {
            Log("OnLoginFail - " + obj.ErrorMessage);
            object[] objects = (object[])obj.CustomData;
            if (objects != null && objects.Length > 2)
            {
                AccountType accType = (AccountType)objects[0];
                AuthenticationFail _OnFail = (AuthenticationFail)objects[2];
                if (_OnFail != null)
                {
                    object _customData = null;
                    if (objects.Length > 3)
                        _customData = objects[3];
                    _OnFail(accType, ErrorType.PlayFab, obj.ErrorMessage, _customData);
                }
            }
        }

        /// <summary>
        /// The email is passed to PlayFab unchecked, and PlayFab decides whether it is valid.
        /// Reachability and initialization are checked in the same order as in LoginWithCustomData.
        /// </summary>
        public static void ResetUserPassword(string email, EmptyResult OnSuccess, Error OnFail)
        {
            if (PlayFabHelper.InternetReachability)
            {
                if (initialized)
                {
                    SendAccountRecoveryEmailRequest request = new SendAccountRecoveryEmailRequest
                    {
                        Email = email,
                        TitleId = PlayFabSettings.TitleId
                    };
                    // Callbacks travel as a two-element array, OnSuccess then OnFail, which the
                    // two handlers below unpack by index.
                    PlayFabClientAPI.SendAccountRecoveryEmail(request, SendAccountRecoveryEmailSuccess, SendAccountRecoveryEmailFail, new object[2] { OnSuccess, OnFail });
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.PluginNotInitialized, string.Empty);
                }
            }
            else
            {
                if (OnFail != null)
                    OnFail(ErrorType.InternetNotReachable, string.Empty);
            }
        }

        /// <summary>
        /// Calls the caller's EmptyResult only when the returned array has exactly two elements.
        /// </summary>
        private static void SendAccountRecoveryEmailSuccess(SendAccountRecoveryEmailResult obj)
        {
            Log("SendAccountRecoveryEmailSuccess");
            object[] objects = (object[])obj.CustomData;
            if (objects.Length == 2)
            {
                EmptyResult _OnSuccess = (EmptyResult)objects[0];
                if (_OnSuccess != null)
                    _OnSuccess();
            }
        }

        /// <summary>
        /// Forwards PlayFab's ErrorMessage with ErrorType.PlayFab to the Error stored at index 1.
        /// </summary>
        private static void SendAccountRecoveryEmailFail(PlayFabError obj)
        {
            Log("SendAccountRecoveryEmailFail - " + obj.ErrorMessage);
            object[] objects = (object[])obj.CustomData;
            if (objects.Length == 2)
            {
                Error _OnFail = (Error)objects[1];
                if (_OnFail != null)
                    _OnFail(ErrorType.PlayFab, obj.ErrorMessage);
            }
        }
        /// <summary>
        /// Unlike the login paths, access is checked through PlayFabHelper.CheckAccess.
        /// ErrorType.None lets the call proceed; any other value goes to OnFail with an empty
        /// message. A null list fails with ErrorType.Other. Otherwise LinkAccount receives the
        /// links starting at index 0, along with new empty lists for linked and failed account
        /// types.
        /// </summary>
        public static void LinkAccounts(List<LinkData> links, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkAccount");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                if (links != null)
                {
                    List<AccountType> linkedAccs = new List<AccountType>();
                    List<AccountType> failedLinks = new List<AccountType>();
                    LinkAccount(links, 0, linkedAccs, failedLinks, OnSuccess, OnFail);
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.Other, "Login priority not set");
                }
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }
    }
}
