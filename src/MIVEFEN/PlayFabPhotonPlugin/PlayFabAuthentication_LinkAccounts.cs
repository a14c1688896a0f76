/*
 * Links the current PlayFab account to other sign-in identities, and links a Facebook account with
 * a path for recovering from conflicts. LinkAccount walks a list of link entries one at a time.
 * For each entry, a type-specific method checks access and sends one PlayFab client request,
 * passing a six-slot array (links, index, success list, fail list, success delegate, fail
 * delegate) as custom data. That request's success or fail callback unpacks the array, records the
 * entry's account type and calls LinkAccount again with the next index. When the list runs out,
 * the caller is told once: the success delegate if any link worked, otherwise the fail delegate.
 * LinkFacebook carries a four-slot array instead; when another player already owns the Facebook
 * account, it logs in as that player and continues in GetUserDataSuccess.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static partial class PlayFabAuthentication
    {
        /// <summary>
        /// Drives the chain. index is the entry to handle now, and every per-type method and
        /// callback comes back here with index + 1, so entries are handled strictly in list order
        /// with one request in flight at a time. Each cast to a concrete link class assumes the
        /// entry's Type matches its runtime class; a mismatch throws InvalidCastException. Example:
        /// with links [Facebook, Steam, Twitch], if Facebook links and Steam is rejected, the run
        /// ends with success [Facebook] and fail [Steam], and OnSuccess receives both lists.
        /// </summary>
        private static void LinkAccount(List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            // Once index reaches Count, the outcome is reported. An empty list reaches the else
            // branch at once with no successes, so it reports failure.
            if (index < links.Count)
            {
                // The switch picks the per-type method, which sends the request. That method does
                // not advance the chain itself unless access is denied.
                switch (links[index].Type)
                {
                    case AccountType.AndroidDeviceID:
                        LinkAndroidDeviceID((AndroidDeviceLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.Facebook:
                        LinkFacebookAccount((FacebookLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.GameCenter:
                        LinkGameCenterAccount((GameCenterLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.GoogleAccount:
                        LinkGoogleAccount((GoogleAccountLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.IOSDeviceID:
                        LinkIOSDeviceID((IOSDeviceLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.Kongregate:
                        LinkKongregate((KongregateLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.PlayFab:
                        LinkPlayFab((PlayFabLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    case AccountType.Steam:
                        LinkSteamAccount((SteamLinkData)links[index], links, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    // Twitch entries, like any type without its own case, send no request and go
                    // into neither list, so they appear in neither delegate's arguments.
                    case AccountType.Twitch:
                        LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    default:
                        LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                }
            }
            else
            {
                // One accepted link is enough for success; failAccounts is handed over alongside
                // so the caller can see which entries were rejected. Entries skipped because
                // access was denied appear in neither list.
                if (successAccounts.Count > 0)
                {
                    if (OnSuccess != null)
                    {
                        OnSuccess(successAccounts, failAccounts);
                    }
                }
                else
                {
                    if (OnFail != null)
                    {
                        // Reached when every entry was rejected, skipped or unsupported, including
                        // the empty-list case. The caller gets ErrorType.Other and no lists.
                        OnFail(ErrorType.Other, "None account link succeeded");
                    }
                }
            }
        }

        /// <summary>
        /// Adds a username, email and password login to the current account. Like every per-type
        /// method below, it sends the request only when CheckAccess returns None. Otherwise the
        /// entry is skipped without being recorded and the chain moves on synchronously, so a run
        /// of denied entries nests LinkAccount calls on the stack.
        /// </summary>
        private static void LinkPlayFab(PlayFabLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkPlayFab - " + data.userName + ", " + data.email);
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new AddUsernamePasswordRequest
                {
                    Username = data.userName,
                    Email = data.email,
                    Password = data.password
                };

                // The six-slot order here must match the positional unpacking in
                // AddUsernamePasswordSuccess and LinkAccountFail. Both do nothing if the array
                // length is not six.
                PlayFabClientAPI.AddUsernamePassword(request, AddUsernamePasswordSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                // A denied entry is passed over rather than reported, so access problems show up
                // only as a missing type in both result lists.
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Links an Android device ID. On success the entry is recorded as AndroidDeviceID.
        /// </summary>
        private static void LinkAndroidDeviceID(AndroidDeviceLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkAndroidDeviceID - " + data.deviceId);
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new LinkAndroidDeviceIDRequest
                {
                    AndroidDeviceId = data.deviceId
                };
                PlayFabClientAPI.LinkAndroidDeviceID(request, LinkAndroidDeviceIDSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Links a Facebook access token inside a batch. Unlike LinkFacebook, a claimed or
        /// already-linked account is simply recorded as a failure here.
        /// </summary>
        private static void LinkFacebookAccount(FacebookLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkFacebookAccount");
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new LinkFacebookAccountRequest
                {
                    AccessToken = data.accessToken
                };
                PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookAccountSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Links a Game Center ID. Its result lands in LinkGameCenterAccountSuccess or the shared
        /// LinkAccountFail.
        /// </summary>
        private static void LinkGameCenterAccount(GameCenterLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkGameCenterAccount - " + data.gameCenterId);
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new LinkGameCenterAccountRequest
                {
                    GameCenterId = data.gameCenterId
                };
                PlayFabClientAPI.LinkGameCenterAccount(request, LinkGameCenterAccountSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        private static void LinkGoogleAccount(GoogleAccountLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkGoogleAccount");
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                // The link data's accessToken is sent as PlayFab's server auth code for Google.
                var request = new LinkGoogleAccountRequest
                {
                    ServerAuthCode = data.accessToken
                };
                PlayFabClientAPI.LinkGoogleAccount(request, LinkGoogleAccountSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Links an iOS device ID. On success it is recorded as IOSDeviceID.
        /// </summary>
        private static void LinkIOSDeviceID(IOSDeviceLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkIOSDeviceID - " + data.deviceId);
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new LinkIOSDeviceIDRequest
                {
                    DeviceId = data.deviceId
                };
                PlayFabClientAPI.LinkIOSDeviceID(request, LinkIOSDeviceIDSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        private static void LinkKongregate(KongregateLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkKongregate - " + data.kongregateID);
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                // Kongregate linking needs both the Kongregate ID and its auth ticket from the
                // same link data.
                var request = new LinkKongregateAccountRequest
                {
                    KongregateId = data.kongregateID,
                    AuthTicket = data.authTicket
                };
                PlayFabClientAPI.LinkKongregate(request, LinkKongregateSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Links a Steam account by its ticket. On success it is recorded as Steam.
        /// </summary>
        private static void LinkSteamAccount(SteamLinkData data, List<LinkData> links, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("LinkSteamAccount");
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                var request = new LinkSteamAccountRequest
                {
                    SteamTicket = data.steamTicket
                };
                PlayFabClientAPI.LinkSteamAccount(request, LinkSteamAccountSuccess, LinkAccountFail, new object[] { links, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        #region Success Callbacks

        /// <summary>
        /// Besides advancing the chain, stores the username PlayFab returns in the class-level
        /// userName field.
        /// </summary>
        private static void AddUsernamePasswordSuccess(AddUsernamePasswordResult obj)
        {
            Log("AddUsernamePasswordSuccess");
            userName = obj.Username;
            var customData = obj.CustomData as object[];
            // The length check is the only guard on the array's shape. If it fails, the chain
            // stops here and neither of the caller's delegates is ever called.
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                // The success is recorded before moving on, so once index passes the end the list
                // holds every accepted type in list order.
                successAccounts.Add(AccountType.PlayFab);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        private static void LinkAndroidDeviceIDSuccess(LinkAndroidDeviceIDResult obj)
        {
            Log("LinkAndroidDeviceIDSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.AndroidDeviceID);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        private static void LinkCustomIDSuccess(LinkCustomIDResult obj)
        {
            Log("LinkCustomIDSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.Facebook);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// On a successful Facebook link, facebookInfo is reset to its default value before the
        /// chain continues.
        /// </summary>
        private static void LinkFacebookAccountSuccess(LinkFacebookAccountResult obj)
        {
            Log("LinkFacebookAccountSuccess");
            facebookInfo = default(FacebookInfo);
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.Facebook);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Records GameCenter and advances. Same six-slot unpacking as the other success callbacks.
        /// </summary>
        private static void LinkGameCenterAccountSuccess(LinkGameCenterAccountResult obj)
        {
            Log("LinkGameCenterAccountSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.GameCenter);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Records GoogleAccount and advances to the next entry.
        /// </summary>
        private static void LinkGoogleAccountSuccess(LinkGoogleAccountResult obj)
        {
            Log("LinkGoogleAccountSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.GoogleAccount);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        private static void LinkIOSDeviceIDSuccess(LinkIOSDeviceIDResult obj)
        {
            Log("LinkIOSDeviceIDSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.IOSDeviceID);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Records Kongregate and advances to the next entry.
        /// </summary>
        private static void LinkKongregateSuccess(LinkKongregateAccountResult obj)
        {
            Log("LinkKongregateSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.Kongregate);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        /// <summary>
        /// Records Steam and advances; if Steam is the last entry, this call triggers the final
        /// report.
        /// </summary>
        private static void LinkSteamAccountSuccess(LinkSteamAccountResult obj)
        {
            Log("LinkSteamAccountSuccess");
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                successAccounts.Add(AccountType.Steam);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        #endregion

        #region Fail Callbacks

        /// <summary>
        /// Shared fail callback for every per-type request. Because the index travels in the custom
        /// data, links[index].Type names the entry that failed, so one handler serves all account
        /// types. The chain then continues, so one rejected link does not stop the ones after it.
        /// </summary>
        private static void LinkAccountFail(PlayFabError obj)
        {
            Log("LinkAccountFail - " + obj.ErrorMessage);
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 6)
            {
                var links = (List<LinkData>)customData[0];
                var index = (int)customData[1];
                var successAccounts = (List<AccountType>)customData[2];
                var failAccounts = (List<AccountType>)customData[3];
                var OnSuccess = (AccountTypeListResult)customData[4];
                var OnFail = (Error)customData[5];
                failAccounts.Add(links[index].Type);
                LinkAccount(links, index + 1, successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }

        #endregion

        /// <summary>
        /// Links a Facebook token to the current account and reports through a three-argument fail
        /// delegate that can also carry user data. The four-slot array {OnSuccess, OnFail, token,
        /// playerPrefsToShow} travels unchanged through LinkFacebookFail and the unlink-then-relink
        /// path. playerPrefsToShow must not be null, because it is turned into an array for the log
        /// line before anything else runs.
        /// </summary>
        public static void LinkFacebook(string facebookToken, List<string> playerPrefsToShow, EmptyResult OnSuccess, LinkFacebookError OnFail)
        {
            Log("LinkFacebook: playerPrefsToShow - " + string.Join(",", playerPrefsToShow.ToArray()));
            var canRequest = PlayFabHelper.CheckAccess();
            if (canRequest == ErrorType.None)
            {
                // An empty or null token is rejected locally with InvalidParams and no request is
                // sent.
                if (!string.IsNullOrEmpty(facebookToken))
                {
                    var request = new LinkFacebookAccountRequest
                    {
                        AccessToken = facebookToken
                    };
                    PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookSuccess, LinkFacebookFail, new object[] { OnSuccess, OnFail, facebookToken, playerPrefsToShow });
                }
                else
                {
                    if (OnFail != null)
                    {
                        OnFail(ErrorType.InvalidParams, "Facebook token is epmty", null);
                    }
                }
            }
            else
            {
                // Access failures pass CheckAccess's own error type with an empty message and no
                // data.
                if (OnFail != null)
                {
                    OnFail(canRequest, string.Empty, null);
                }
            }
        }

        /// <summary>
        /// Only slot 0 is read, but the length must still be four; an array of any other length
        /// ends the flow without calling either delegate.
        /// </summary>
        private static void LinkFacebookSuccess(LinkFacebookAccountResult obj)
        {
            Log("LinkFacebookSuccess");
            facebookInfo = default(FacebookInfo);
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 4)
            {
                var OnSuccess = (EmptyResult)customData[0];
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
        }

        private static void LinkFacebookFail(PlayFabError obj)
        {
            Log("LinkFacebookFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
			var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 4)
            {
                // LinkedAccountAlreadyClaimed means another PlayFab player owns this Facebook
                // account. The client logs in as that player so its data can be read, handing on
                // the three-slot array {OnSuccess, OnFail, playerPrefsToShow} with the token
                // dropped.
                if (obj.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    var token = (string)customData[2];
                    var request = new LoginWithFacebookRequest
                    {
                        AccessToken = token
                    };
                    PlayFabClientAPI.LoginWithFacebook(request, LoginWithFacebookToOldAccountSuccess, LoginWithFacebookToOldAccountFail, new object[] { customData[0], customData[1], customData[3] });
                }
                else if (obj.Error == PlayFabErrorCode.AccountAlreadyLinked)
                {
                    var request = new UnlinkFacebookAccountRequest();
                    PlayFabClientAPI.UnlinkFacebookAccount(request, UnlinkFacebookAccountBeforeLinkSuccess, UnlinkFacebookAccountBeforeLinkFail, customData);
                }
                else
                {
                    // Any other PlayFab error reaches the caller as ErrorType.PlayFab with
                    // PlayFab's message and no data.
                    var OnFail = (LinkFacebookError)customData[1];
                    if (OnFail != null)
                    {
                        OnFail(ErrorType.PlayFab, obj.ErrorMessage, null);
                    }
                }
            }
        }

        /// <summary>
        /// Once the old Facebook link is gone, re-sends the link request with the token from slot
        /// 2. The direct cast throws if the custom data is not an object array.
        /// </summary>
        private static void UnlinkFacebookAccountBeforeLinkSuccess(UnlinkFacebookAccountResult obj)
        {
            Log("UnlinkFacebookAccountBeforeLinkSuccess");
            var customData = (object[])obj.CustomData;
            if (customData != null && customData.Length == 4)
            {
                var token = (string)customData[2];
                var request = new LinkFacebookAccountRequest
                {
                    AccessToken = token
                };
                PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookSuccess, LinkFacebookFail, customData);
            }
        }

        /// <summary>
        /// Reports a fixed message instead of PlayFab's, reading the fail delegate from slot 1 of
        /// the four-slot array.
        /// </summary>
        private static void UnlinkFacebookAccountBeforeLinkFail(PlayFabError obj)
        {
            Log("UnlinkFacebookAccountBeforeLinkFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
			var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 4)
            {
                var OnFail = (LinkFacebookError)customData[1];
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Unlink facebook fail", null);
                }
            }
		}

		/// <summary>
		/// Runs while the session belongs to the player who owns the Facebook account. A missing or
		/// misshapen custom data array still gives an empty key list rather than null, and the
		/// GetUserData cloud script is asked for that player's keys.
		/// </summary>
		private static void LoginWithFacebookToOldAccountSuccess(LoginResult obj)
		{
			Log("LoginWithFacebookToOldAccountSuccess");
            List<string> playerPrefsToShow = null;
            var customData = obj.CustomData as object[];
            if (customData != null && customData.Length == 3)
            {
                playerPrefsToShow = (List<string>)customData[2];
            }
            if (playerPrefsToShow == null)
            {
                playerPrefsToShow = new List<string>();
            }
			var data = new Dictionary<string, object>();
			data.Add("User", obj.PlayFabId);
            data.Add("Keys", playerPrefsToShow);
            // The original three-slot array and the owner's PlayFab ID are wrapped as a two-slot
            // array, which is the shape GetUserDataSuccess and GetUserDataFail unpack.
            PlayFabHelper.ExecuteCloudScript("GetUserData", data, GetUserDataSuccess, GetUserDataFail, new object[] { obj.CustomData, obj.PlayFabId });
		}

		/// <summary>
		/// Reports a generic message rather than PlayFab's, reading OnFail from slot 1 of the
		/// three-slot array. Arrays of any other length are ignored.
		/// </summary>
		private static void LoginWithFacebookToOldAccountFail(PlayFabError obj)
		{
			Log("LoginWithFacebookToOldAccountFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
			var customData = obj.CustomData as object[];
			if (customData != null && customData.Length == 3)
			{
				var OnFail = (LinkFacebookError)customData[1];
				if (OnFail != null)
				{
					OnFail(ErrorType.Other, "Login with facebook fail", null);
				}
			}
		}
    }
}
