/*
 * Continues and extends the Facebook flows that switch the client into another PlayFab account and
 * back again. After the data of a claimed Facebook account is fetched, the client logs back in
 * with the custom ID saved in PlayerPrefs, stores the new session ticket and runs the
 * SetSessionTicket cloud script. It then hands the fetched data to the caller's fail-style
 * delegate with AccountAlreadyLinked. OverrideFacebook moves the Facebook link from its owner to
 * the current account and runs the OverrideFacebook cloud script to copy chosen keys; the poker
 * variants repeat the link-and-fetch path with a different data shape. Each step passes its
 * callbacks in an object array read by position, and the failure handlers on the return path set
 * loggedIn to false before reporting ErrorType.LogOut.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using MIVEFEN.LitJson;
using UnityEngine;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static partial class PlayFabAuthentication
    {
        /// <summary>
        /// cData is {original three-slot array, owner PlayFab ID}, and slot 1 of the inner array is
        /// the LinkFacebookError delegate. When that delegate is null, nothing further happens,
        /// including no login back to the original account.
        /// </summary>
        private static void GetUserDataSuccess(object value, object customData)
        {
            Log("GetUserDataForFacebookSuccess");
            object[] cData = (object[])customData;
            if (customData != null && cData.Length == 2)
            {
                object[] cd = (object[])cData[0];
                if (cd.Length == 3)
                {
                    LinkFacebookError OnFail = (LinkFacebookError)cd[1];
                    if (OnFail != null)
                    {
                        // The cloud script's result is parsed as a JSON string into
                        // FacebookUserData. Its data dictionary is replaced with an empty one when
                        // absent, so callers never see it null.
                        FacebookUserData jsonData = JsonMapper.ToObject<FacebookUserData>((string)value);
                        if (jsonData.data == null)
                            jsonData.data = new Dictionary<string, string>();

                        // The custom ID saved under prefixPlayerPref + CustomID is the only route
                        // back to the original account used here. If it is empty, no login back is
                        // made, so loggedIn is cleared and LogOut reported.
                        string id = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID);
                        if (!string.IsNullOrEmpty(id))
                        {
                            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
                            {
                                CustomId = id,
                            };
                            // The array shrinks to {OnFail, jsonData}, the layout that
                            // LoginBackWithCustomID* and SetSessionTicketAfterLinkFacebook* read
                            // by position.
                            PlayFabClientAPI.LoginWithCustomID(request, LoginBackWithCustomIDSuccess, LoginBackWithCustomIDFail, new object[] { OnFail, jsonData });
                        }
                        else if (OnFail != null)
                        {
                            loggedIn = false;
                            OnFail(ErrorType.LogOut,"Custom id is epmty",null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the cloud-script failure as LogOut with a fixed message, taking the delegate
        /// from slot 1 of the inner array when that array has two slots.
        /// </summary>
        private static void GetUserDataFail(ErrorType errorType, string msg, object customData)
        {
            Log("GetUserDataForFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] cData = (object[])customData;
            if (customData != null && cData.Length == 2)
            {
                object[] cd = (object[])cData[0];
                if (cd != null && cd.Length == 2)
                {
                    LinkFacebookError OnFail = (LinkFacebookError)cd[1];
                    if (OnFail != null)
                    {
                        loggedIn = false;
                        OnFail(ErrorType.LogOut,"Get user data fail", null);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the restored login's session ticket in sessionTicket before calling
        /// SetSessionTicket with an empty parameter dictionary. The {OnFail, jsonData} array is
        /// passed through untouched.
        /// </summary>
        private static void LoginBackWithCustomIDSuccess(PlayFab.ClientModels.LoginResult obj)
        {
            Log("LoginBackWithCustomIDSuccess");
            sessionTicket = obj.SessionTicket;

            string functionName = "SetSessionTicket";
            Dictionary<string, object> data = new Dictionary<string, object>();
            PlayFabHelper.ExecuteCloudScript(functionName, data, SetSessionTicketAfterLinkFacebookSuccess, SetSessionTicketAfterLinkFacebookFail, obj.CustomData);
        }

        /// <summary>
        /// The login back failed, so loggedIn is cleared and LogOut reported, with the delegate
        /// taken from slot 0.
        /// </summary>
        private static void LoginBackWithCustomIDFail(PlayFab.PlayFabError obj)
        {
            Log("LoginBackWithCustomIDFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 2)
            {
                LinkFacebookError OnFail = (LinkFacebookError)cData[0];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Get user data fail", null);
                }
            }
        }

        /// <summary>
        /// On success the caller's LinkFacebookError delegate is still the one called.
        /// AccountAlreadyLinked with an empty message signals that the token belonged to another
        /// player, and jsonData carries that player's data.
        /// </summary>
        private static void SetSessionTicketAfterLinkFacebookSuccess(object value, object customData)
        {
            Log("SetSessionTicketAfterLinkFacebookSuccess");
            object[] data = (object[])customData;
            if (data != null && data.Length == 2)
            {
                LinkFacebookError OnSuccess = (LinkFacebookError)data[0];
                FacebookUserData jsonData = (FacebookUserData)data[1];
                if (OnSuccess != null)
                {
                    OnSuccess(ErrorType.AccountAlreadyLinked, string.Empty, jsonData);
                }
            }
        }

        /// <summary>
        /// A failed ticket update after the login back is treated as logged out; loggedIn is
        /// cleared before the delegate runs.
        /// </summary>
        private static void SetSessionTicketAfterLinkFacebookFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetSessionTicketAfterLinkFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] data = (object[])customData;
            if (data != null && data.Length == 2)
            {
                LinkFacebookError OnFail = (LinkFacebookError)data[0];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Set session ticket fail", null);
                }
            }
        }

        /// <summary>
        /// Moves a Facebook link from the account that owns it to the current one, then asks the
        /// OverrideFacebook cloud script to copy prefsToCopy from the old owner. The four-slot
        /// array {token, prefsToCopy, OnSuccess, OnFail} starts the chain. prefsToCopy must not be
        /// null, because it is joined for the log line first.
        /// </summary>
        public static void OverrideFacebook(string facebookToken, List<string> prefsToCopy, EmptyResult OnSuccess, Error OnFail)
        {
            Log("OverrideFacebookAccount: facebookToken - " + facebookToken + ", prefsToCopy - " + string.Join(",", prefsToCopy.ToArray()));
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                object[] callback = new object[] { facebookToken, prefsToCopy, OnSuccess, OnFail };
                // When FacebookInfo has a value, the current account's Facebook link is removed
                // first. That step's success handler then makes the same Facebook login as the
                // other branch, so both branches meet in LoginWithFacebookForOverrideSuccess.
                if (!FacebookInfo.HasValue)
                {
                    var request = new LoginWithFacebookRequest
                    {
                        AccessToken = facebookToken,
                    };
                    PlayFabClientAPI.LoginWithFacebook(request, LoginWithFacebookForOverrideSuccess, LoginWithFacebookForOverrideFail, callback);
                }
                else
                {
                    UnlinkFacebookAccountRequest request = new UnlinkFacebookAccountRequest();
                    PlayFabClientAPI.UnlinkFacebookAccount(request, UnlinkFacebookAccountBeforeOverrideSuccess, UnlinkFacebookAccountBeforeOverrideFail, callback);
                }
            }
            else if (OnFail != null)
            {
                // Access failures skip every request and pass CheckAccess's error type with an
                // empty message.
                OnFail(error, string.Empty);
            }
        }

        /// <summary>
        /// Continues the override after the current account's own Facebook link has been removed,
        /// logging in with the token from slot 0.
        /// </summary>
        private static void UnlinkFacebookAccountBeforeOverrideSuccess(UnlinkFacebookAccountResult obj)
        {
            Log("UnlinkFacebookAccountBeforeOverrideSuccess");
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 4)
            {
                string facebookToken = (string)cData[0];
                LoginWithFacebookRequest request = new LoginWithFacebookRequest
                {
                    AccessToken = facebookToken,
                };
                PlayFabClientAPI.LoginWithFacebook(request, LoginWithFacebookForOverrideSuccess, LoginWithFacebookForOverrideFail, cData);
            }
        }

        /// <summary>
        /// The unlink of the current account's link failed, so no login was made; the error is
        /// Other and loggedIn is left alone.
        /// </summary>
        private static void UnlinkFacebookAccountBeforeOverrideFail(PlayFab.PlayFabError obj)
        {
            Log("UnlinkFacebookAccountBeforeOverrideFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[3];
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Unlink facebook fail");
                }
            }
        }

        /// <summary>
        /// Now logged in as the Facebook owner, this removes that owner's Facebook link. The whole
        /// LoginResult is passed as custom data, so later steps read the original four-slot array
        /// from result.CustomData and the owner's ID from result.PlayFabId.
        /// </summary>
        private static void LoginWithFacebookForOverrideSuccess(PlayFab.ClientModels.LoginResult obj)
        {
            Log("LoginWithFacebookForOverrideSuccess");
            UnlinkFacebookAccountRequest request = new UnlinkFacebookAccountRequest();
            PlayFabClientAPI.UnlinkFacebookAccount(request, UnlinkFacebookSuccess, UnlinkFacebookFail, obj);
        }

        /// <summary>
        /// Reads OnFail from slot 3, appending PlayFab's message after a separator when there is
        /// one.
        /// </summary>
        private static void LoginWithFacebookForOverrideFail(PlayFab.PlayFabError obj)
        {
            Log("LoginWithFacebookForOverrideFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[3];
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Login with facebook fail - " + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
                }
            }
        }

        /// <summary>
        /// Returns to the original account through the stored custom ID, still carrying the owner's
        /// LoginResult as custom data.
        /// </summary>
        private static void UnlinkFacebookSuccess(PlayFab.ClientModels.UnlinkFacebookAccountResult obj)
        {
            Log("UnlinkFacebookSuccess");
            string id = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID);
            if (!string.IsNullOrEmpty(id))
            {
                LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
                {
                    CustomId = id,
                };
                PlayFabClientAPI.LoginWithCustomID(request, LoginWithCustomIDForFacebookLinkSuccess, LoginWithCustomIDForFacebookLinkFail, obj.CustomData);
            }
            else
            {
                // Without a custom ID the client has no way back, so loggedIn is cleared and
                // LogOut reported using OnFail from the nested array's slot 3.
                PlayFab.ClientModels.LoginResult result = (PlayFab.ClientModels.LoginResult)obj.CustomData;
                object[] cData = (object[])result.CustomData;
                if (cData != null && cData.Length == 4)
                {
                    Error OnFail = (Error)cData[3];
                    if (OnFail != null)
                    {
                        loggedIn = false;
                        OnFail(ErrorType.LogOut, "Custom id is epmty");
                    }
                }
            }
        }

        /// <summary>
        /// Unlinking from the owner failed while logged in as the owner, so this is reported as
        /// LogOut and loggedIn is cleared.
        /// </summary>
        private static void UnlinkFacebookFail(PlayFab.PlayFabError obj)
        {
            Log("UnlinkFacebookFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            PlayFab.ClientModels.LoginResult result = (PlayFab.ClientModels.LoginResult)obj.CustomData;
            object[] cData = (object[])result.CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[3];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Unlink with facebook fail");
                }
            }
        }

        /// <summary>
        /// obj.CustomData here is the Facebook owner's LoginResult, not this login's result, so the
        /// owner's ID survives into the next step.
        /// </summary>
        private static void LoginWithCustomIDForFacebookLinkSuccess(PlayFab.ClientModels.LoginResult obj)
        {
            Log("LoginWithCustomIDForFacebookLinkSuccess");
            sessionTicket = obj.SessionTicket;

            string functionName = "SetSessionTicket";
            Dictionary<string, object> data = new Dictionary<string, object>();
            PlayFabHelper.ExecuteCloudScript(functionName, data, SetSessionTicketAfterOverrideFacebookSuccess, SetSessionTicketAfterOverrideFacebookFail, obj.CustomData);
        }

        /// <summary>
        /// Reaches the four-slot array through the owner's LoginResult, one level down from
        /// obj.CustomData.
        /// </summary>
        private static void LoginWithCustomIDForFacebookLinkFail(PlayFab.PlayFabError obj)
        {
            Log("LoginWithCustomIDForFacebookLinkFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])((PlayFab.ClientModels.LoginResult)obj.CustomData).CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[3];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Login with custom id fail");
                }
            }
        }

        /// <summary>
        /// Links Facebook to the restored account and repacks the data as {prefsToCopy, OnSuccess,
        /// OnFail, ownerPlayFabId}. Every index shifts down by one: OnFail moves from slot 3 to
        /// slot 2, and the later handlers read this new layout.
        /// </summary>
        private static void SetSessionTicketAfterOverrideFacebookSuccess(object value, object customData)
        {
            Log("SetSessionTicketAfterOverrideFacebookSuccess");
            PlayFab.ClientModels.LoginResult result = (PlayFab.ClientModels.LoginResult)customData;
            object[] cData = (object[])result.CustomData;
            if (cData != null && cData.Length == 4)
            {
                string facebookToken = (string)cData[0];
                LinkFacebookAccountRequest request = new LinkFacebookAccountRequest
                {
                    AccessToken = facebookToken,
                };
                object[] d = new object[] { cData[1], cData[2], cData[3], result.PlayFabId };
                PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookAccountForOverrideSuccess, LinkFacebookAccountForOverrideFail, d);
            }
        }

        /// <summary>
        /// The ticket update after returning failed, so the flow stops as logged out with OnFail
        /// from slot 3 of the nested array.
        /// </summary>
        private static void SetSessionTicketAfterOverrideFacebookFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetSessionTicketAfterOverrideFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            PlayFab.ClientModels.LoginResult result = (PlayFab.ClientModels.LoginResult)customData;
            object[] cData = (object[])result.CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[3];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Set session ticket fail");
                }
            }
        }

        /// <summary>
        /// Calls the OverrideFacebook cloud script with the former owner's PlayFab ID and the keys
        /// to copy. cData is passed on, so OverrideFacebookSuccess reads OnSuccess at slot 1 and
        /// OverrideFacebookFail reads OnFail at slot 2.
        /// </summary>
        private static void LinkFacebookAccountForOverrideSuccess(PlayFab.ClientModels.LinkFacebookAccountResult obj)
        {
            Log("LinkFacebookAccountForOverrideSuccess");
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 4)
            {
                List<string> keys = (List<string>)cData[0];
                string playfabId = (string)cData[3];

                string functionName = "OverrideFacebook";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("PlayFabId", playfabId);
                parameters.Add("Keys", keys);
                PlayFabHelper.ExecuteCloudScript(functionName, parameters, OverrideFacebookSuccess, OverrideFacebookFail, cData);
            }
        }

        /// <summary>
        /// The client is back on its own account at this point, so the failure is reported as Other
        /// and loggedIn is not changed.
        /// </summary>
        private static void LinkFacebookAccountForOverrideFail(PlayFab.PlayFabError obj)
        {
            Log("LinkFacebookAccountForOverrideFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 4)
            {
                Error OnFail = (Error)cData[2];
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Link facebook fail");
                }
            }
        }

        /// <summary>
        /// Casts without a length check; the only array reaching here is the four-slot layout built
        /// in SetSessionTicketAfterOverrideFacebookSuccess.
        /// </summary>
        private static void OverrideFacebookSuccess(object value, object customData)
        {
            Log("OverrideFacebookSuccess");
            EmptyResult OnSuccess = (EmptyResult)((object[])customData)[1];
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Passes the cloud script's error type and message through unchanged.
        /// </summary>
        private static void OverrideFacebookFail(ErrorType errorType, string msg, object customData)
        {
            Log("OverrideFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            Error OnFail = (Error)((object[])customData)[2];
            if (OnFail != null)
            {
                OnFail(errorType, msg);
            }
        }

        /// <summary>
        /// Same link attempt as LinkFacebook, but with a three-slot array {OnSuccess, OnFail,
        /// token} and no key list. On LinkedAccountAlreadyClaimed it fetches the owner's data
        /// through GetPokerUserData instead.
        /// </summary>
        public static void LinkFacebookAccountForPoker(string facebookToken, EmptyResult OnSuccess, LinkFacebookPokerError OnFail)
        {
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                if (!string.IsNullOrEmpty(facebookToken))
                {
                    LinkFacebookAccountRequest request = new LinkFacebookAccountRequest
                    {
                        AccessToken = facebookToken,
                    };
                    PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookForPokerSuccess, LinkFacebookForPokerFail, new object[] { OnSuccess, OnFail, facebookToken });
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.InvalidParams, "Facebook token is epmty", null);
                }
            }
            else if (OnFail != null)
            {
                OnFail(error, string.Empty, null);
            }
        }

        /// <summary>
        /// Only slot 0 is used, but the array must have three slots for OnSuccess to run.
        /// </summary>
        private static void LinkFacebookForPokerSuccess(PlayFab.ClientModels.LinkFacebookAccountResult obj)
        {
            Log("LinkFacebookForPokerSuccess");
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 3)
            {
                EmptyResult OnSuccess = (EmptyResult)cData[0];
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
        }

        private static void LinkFacebookForPokerFail(PlayFab.PlayFabError obj)
        {
            Log("LinkFacebookForPokerFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 3)
            {
                // The token is dropped from the array given to the login, leaving {OnSuccess,
                // OnFail}; slot 1 stays the fail delegate.
                if (obj.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    string facebookToken = (string)cData[2];

                    LoginWithFacebookRequest request = new LoginWithFacebookRequest
                    {
                        AccessToken = facebookToken,
                    };
                    PlayFabClientAPI.LoginWithFacebook(request, LoginWithFacebookToPokerSuccess, LoginWithFacebookToPokerFail, new object[] { cData[0], cData[1] });
                }
                else
                {
                    // Any other error, including AccountAlreadyLinked, goes straight to the caller
                    // as ErrorType.PlayFab with PlayFab's message.
                    LinkFacebookPokerError OnFail = (LinkFacebookPokerError)cData[1];
                    if (OnFail != null)
                    {
                        OnFail(ErrorType.PlayFab, obj.ErrorMessage, null);
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the owner's PlayFab ID. The pair {original two-slot array, PlayFab ID} lets
        /// the next step fill playfabID.
        /// </summary>
        private static void LoginWithFacebookToPokerSuccess(PlayFab.ClientModels.LoginResult obj)
        {
            Log("LoginWithFacebookSuccess");
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("User", obj.PlayFabId);
            string functionName = "GetPokerUserData";
            PlayFabHelper.ExecuteCloudScript(functionName, parameters, GetPokerUserDataForFacebookSuccess, GetPokerUserDataForFacebookFail, new object[]{ obj.CustomData, obj.PlayFabId});
        }

        private static void LoginWithFacebookToPokerFail(PlayFab.PlayFabError obj)
        {
            Log("LoginWithFacebookFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 2)
            {
                LinkFacebookPokerError OnFail = (LinkFacebookPokerError)cData[1];
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Login with facebook fail", null);
                }
            }
        }

        /// <summary>
        /// The returned JSON becomes a FacebookUserPokerData through Unity's JsonUtility. avatarId,
        /// bestTrophie and facebookID are blanked and playfabID is set to the owner's ID, so the
        /// caller gets the owner's remaining fields plus its ID.
        /// </summary>
        private static void GetPokerUserDataForFacebookSuccess(object value, object customData)
        {
            Log("GetUserDataForFacebookSuccess");
            object[] cData = (object[])customData;
            if (customData != null && cData.Length == 2)
            {
                object[] cd = (object[])cData[0];
                string PlayfabId = (string)cData[1];
                if (cd.Length == 2)
                {
                    LinkFacebookPokerError OnFail = (LinkFacebookPokerError)cd[1];
                    if (OnFail != null)
                    {
                        var userData = JsonUtility.FromJson<FacebookUserPokerData>((string)value);
                        userData.avatarId = string.Empty;
                        userData.bestTrophie = string.Empty;
                        userData.facebookID = string.Empty;
                        userData.playfabID = PlayfabId;
                        string id = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + AccountType.CustomID);
                        if (!string.IsNullOrEmpty(id))
                        {
                            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
                            {
                                CustomId = id,
                            };
                            // The login back to the original account carries {OnFail, userData} in
                            // the layout the poker ticket handlers expect.
                            PlayFabClientAPI.LoginWithCustomID(request, LoginBackWithCustomIDToPokerSuccess, LoginBackWithCustomIDToPokerFail, new object[] { OnFail, userData });
                        }
                        else if (OnFail != null)
                        {
                            loggedIn = false;
                            OnFail(ErrorType.LogOut, "Custom id is epmty", null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the cloud-script failure as LogOut, taking the delegate from slot 1 of the
        /// two-slot inner array.
        /// </summary>
        private static void GetPokerUserDataForFacebookFail(ErrorType errorType, string msg, object customData)
        {
            Log("GetUserDataForFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] cData = (object[])customData;
            if (customData != null && cData.Length == 2)
            {
                object[] cd = (object[])cData[0];
                if (cd != null && cd.Length == 2)
                {
                    LinkFacebookPokerError OnFail = (LinkFacebookPokerError)cd[1];
                    if (OnFail != null)
                    {
                        loggedIn = false;
                        OnFail(ErrorType.LogOut, "Get user data fail", null);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the restored session ticket, then calls SetSessionTicket with an empty parameter
        /// dictionary, passing {OnFail, userData} on.
        /// </summary>
        private static void LoginBackWithCustomIDToPokerSuccess(PlayFab.ClientModels.LoginResult obj)
        {
            Log("LoginBackWithCustomIDSuccess");
            sessionTicket = obj.SessionTicket;

            string functionName = "SetSessionTicket";
            Dictionary<string, object> data = new Dictionary<string, object>();
            PlayFabHelper.ExecuteCloudScript(functionName, data, SetSessionTicketAfterLinkFacebookForPokerSuccess, SetSessionTicketAfterLinkFacebookForPokerFail, obj.CustomData);
        }

        private static void LoginBackWithCustomIDToPokerFail(PlayFab.PlayFabError obj)
        {
            Log("LoginBackWithCustomIDFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            object[] cData = (object[])obj.CustomData;
            if (cData != null && cData.Length == 2)
            {
                LinkFacebookPokerError OnFail = (LinkFacebookPokerError)cData[0];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Get user data fail", null);
                }
            }
        }

        /// <summary>
        /// As in the non-poker path, success is delivered through the LinkFacebookPokerError
        /// delegate with AccountAlreadyLinked and the owner's data.
        /// </summary>
        private static void SetSessionTicketAfterLinkFacebookForPokerSuccess(object value, object customData)
        {
            Log("SetSessionTicketAfterBackSuccess");
            object[] data = (object[])customData;
            if (data != null && data.Length == 2)
            {
                LinkFacebookPokerError OnSuccess = (LinkFacebookPokerError)data[0];
                FacebookUserPokerData userData = (FacebookUserPokerData)data[1];
                if (OnSuccess != null)
                {
                    OnSuccess(ErrorType.AccountAlreadyLinked, string.Empty, userData);
                }
            }
        }

        /// <summary>
        /// A failed ticket update leaves the client treated as logged out: loggedIn is cleared
        /// before reporting.
        /// </summary>
        private static void SetSessionTicketAfterLinkFacebookForPokerFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetSessionTicketAfterBackFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] data = (object[])customData;
            if (data != null && data.Length == 2)
            {
                LinkFacebookPokerError OnFail = (LinkFacebookPokerError)data[0];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Set session ticket fail", null);
                }
            }
        }

        /// <summary>
        /// Starts a poker-side override with a Facebook login, carrying the three-slot array
        /// {token, OnSuccess, OnFail}. Unlike LinkFacebookAccountForPoker, an empty token is not
        /// rejected locally and goes to PlayFab.
        /// </summary>
        public static void OverrideFacebookAccountInPoker(string facebookToken, EmptyResult OnSuccess, Error OnFail)
        {
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                LoginWithFacebookRequest request = new LoginWithFacebookRequest
                {
                    AccessToken = facebookToken,
                };
                PlayFabClientAPI.LoginWithFacebook(request, LoginWithFacebookForOverrideInPokerSuccess, LoginWithFacebookForOverrideInPokerFail, new object[] { facebookToken, OnSuccess, OnFail});
            }
            else if (OnFail != null)
            {
                // Access failures send no request and pass CheckAccess's error type with an empty
                // message.
                OnFail(error, string.Empty);
            }
        }
    }
}
