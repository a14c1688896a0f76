/*
 * Two asynchronous callback chains over the PlayFab client API. The first moves a Facebook login
 * onto the device's custom-ID account. After a Facebook login it unlinks Facebook from that
 * account, logs back in with the custom ID saved in PlayerPrefs, runs the SetSessionTicket cloud
 * script, links Facebook to the custom-ID account, and finally runs the OverrideFacebook cloud
 * script with the Facebook account's PlayFabId. The second chain unlinks a caller-given list of
 * account types one at a time, each callback starting the next, and reports which succeeded and
 * which failed. Neither chain keeps its progress in fields; each step hands its state onward
 * through the request's CustomData object array, so the array layouts (3 and 6 slots) must match
 * across every reader, while the statics sessionTicket, loggedIn and facebookInfo are written on
 * some outcomes.
 */
#region Includes
using System.Collections.Generic;

using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

using System;

#endregion

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static partial class PlayFabAuthentication
    {
        #region LinkFacebookAccountForOverride
        /// <summary>
        /// First step of the override chain, run after a successful Facebook login. The
        /// LoginResult's own CustomData is expected to be a three-slot object array: Facebook
        /// access token, success callback, failure callback. The whole LoginResult, not just that
        /// array, becomes the unlink call's CustomData, so later steps can read both the array and
        /// the Facebook account's PlayFabId.
        /// </summary>
        private static void LoginWithFacebookForOverrideInPokerSuccess(LoginResult obj)
        {
            Log("LoginWithFacebookForOverrideSuccess");

            UnlinkFacebookAccountRequest req = new UnlinkFacebookAccountRequest();
            // Unlinks Facebook from the account just logged into, which is the Facebook account,
            // before it is linked to the custom-ID account further down the chain.
            PlayFabClientAPI.UnlinkFacebookAccount(req, UnlinkFacebookFromPokerSuccess, UnlinkFacebookFromPokerFail, obj);
        }

        /// <summary>
        /// No LoginResult exists on this path, so the three-slot array is read straight from the
        /// error's CustomData, with slot 2 as the failure callback. loggedIn is left as it is and
        /// the error is reported as Other, not LogOut.
        /// </summary>
        private static void LoginWithFacebookForOverrideInPokerFail(PlayFabError obj)
        {
            Log("LoginWithFacebookForOverrideFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));

            object[] customDatas = (object[])obj.CustomData;
            // A missing array, or one of any other length, means no caller callback runs at all.
            if(customDatas != null && customDatas.Length == 3)
            {
                Error OnFail = (Error)customDatas[2];
                if (OnFail != null)
                    OnFail(ErrorType.Other, "Login with facebook fail - "  + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));
            }
        }

        /// <summary>
        /// Second step. obj.CustomData is the Facebook LoginResult handed through from the unlink
        /// call.
        /// </summary>
        private static void UnlinkFacebookFromPokerSuccess(UnlinkFacebookAccountResult obj)
        {
            Log("UnlinkFacebookSuccess");

            // The key is PlayFabHelper.prefixPlayerPref followed by the enum name CustomID.
            // GetString returns an empty string for an absent key, which sends control to the else
            // branch.
            string customIdKey = PlayFabHelper.prefixPlayerPref + AccountType.CustomID.ToString();
            string customId = PlayerPrefs.GetString(customIdKey);
            if (!string.IsNullOrEmpty(customId))
            {
                LoginWithCustomIDRequest req = new LoginWithCustomIDRequest()
                {
                    CustomId = customId,
                };
                // Forwards the Facebook LoginResult unchanged, so the custom-ID callbacks can
                // still reach the original three-slot array.
                PlayFabClientAPI.LoginWithCustomID(req, LoginWithCustomIDForFacebookLinkToPokerSuccess, LoginWithCustomIDForFacebookLinkToPokerFail, obj.CustomData);
            }
            else
            {
                // With no stored custom ID there is no account to move Facebook to, so the chain
                // ends with LogOut and loggedIn cleared. Facebook has already been unlinked from
                // its own account at this point.
                LoginResult loginResultObj = ((LoginResult)obj.CustomData);
                object[] customDatas = (object[])loginResultObj.CustomData;
                if (customDatas != null && customDatas.Length == 3)
                {
                    Error OnFail = (Error)customDatas[2];
                    if (OnFail != null)
                    {
                        loggedIn = false;
                        OnFail(ErrorType.LogOut, "Custom id is epmty");
                    }
                }
            }
        }

        /// <summary>
        /// Here the unlink itself failed, so Facebook stays linked to the Facebook-login account.
        /// The chain still clears loggedIn and reports LogOut through slot 2 of the original array.
        /// </summary>
        private static void UnlinkFacebookFromPokerFail(PlayFabError obj)
        {
            Log("UnlinkFacebookFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));

            LoginResult loginResultObj = ((LoginResult)obj.CustomData);
            object[] customDatas = (object[])loginResultObj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                Error OnFail = (Error)customDatas[2];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Unlink with facebook fail");
                }
            }
        }

        /// <summary>
        /// Third step. The static sessionTicket is overwritten with the custom-ID login's ticket
        /// before SetSessionTicket runs. The script gets an empty parameter dictionary.
        /// </summary>
        private static void LoginWithCustomIDForFacebookLinkToPokerSuccess(LoginResult obj)
        {
            Log("LoginWithCustomIDForFacebookLinkSuccess");

            sessionTicket = obj.SessionTicket;
            string cloudScriptName = "SetSessionTicket";

            Dictionary<string, object> cloudScriptParam = new Dictionary<string, object>();
            // obj.CustomData is still the Facebook LoginResult; it is forwarded so the
            // cloud-script callbacks receive it as customData.
            PlayFabHelper.ExecuteCloudScript(cloudScriptName, cloudScriptParam, SetSessionTicketAfterOverrideFacebookInPokerSuccess, SetSessionTicketAfterOverrideFacebookInPokerFail, obj.CustomData);
        }

        /// <summary>
        /// The error's CustomData is the Facebook LoginResult from the previous step, not the
        /// three-slot array, which is why a second cast is needed to reach the callbacks.
        /// </summary>
        private static void LoginWithCustomIDForFacebookLinkToPokerFail(PlayFabError obj)
        {
            Log("LoginWithCustomIDForFacebookLinkFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));

            LoginResult loginResultObj = ((LoginResult)obj.CustomData);
            object[] customDatas = (object[])loginResultObj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                Error OnFail = (Error)customDatas[2];
                if (OnFail != null)
                {
                    loggedIn = false;
                    OnFail(ErrorType.LogOut, "Login with custom id fail");
                }
            }
        }

        /// <summary>
        /// Fourth step. Slot 0 of the original array holds the Facebook access token, which is used
        /// to link Facebook to the account now logged in through the custom ID.
        /// </summary>
        private static void SetSessionTicketAfterOverrideFacebookInPokerSuccess(object value, object customData)
        {
            Log("SetSessionTicketAfterOverrideFacebookSuccess");

            LoginResult loginResultObj = ((LoginResult)customData);
            object[] customDatas = (object[])loginResultObj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                string fbAccessToken = (string)customDatas[0];
                LinkFacebookAccountRequest req = new LinkFacebookAccountRequest()
                {
                    AccessToken = fbAccessToken,
                };
                // Builds a new three-slot array with a different layout: success callback, failure
                // callback, and the Facebook account's PlayFabId. Every later handler reads this
                // layout, so the failure callback moves from slot 2 to slot 1.
                PlayFabClientAPI.LinkFacebookAccount(req, LinkFacebookAccountForOverrideInPokerSuccess, LinkFacebookAccountForOverrideInPokerFail, new object[] { customDatas[1], customDatas[2], loginResultObj.PlayFabId });
            }
        }

        /// <summary>
        /// A failure here leaves Facebook unlinked from the Facebook account and not yet linked to
        /// the custom-ID account. loggedIn is cleared and LogOut is reported.
        /// </summary>
        private static void SetSessionTicketAfterOverrideFacebookInPokerFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetSessionTicketAfterOverrideFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            LoginResult loginResultObj = ((LoginResult)customData);
            object[] customDatas = (object[])loginResultObj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                Error OnFailUnityAction = ((Error)customDatas[2]);
                if (OnFailUnityAction != null)
                {
                    loggedIn = false;
                    OnFailUnityAction(ErrorType.LogOut, "Set session ticket fail");
                }
            }
        }

        /// <summary>
        /// Fifth step. Passes the Facebook account's PlayFabId, taken from slot 2 of the new
        /// layout, to OverrideFacebook, and forwards the same array as customData.
        /// </summary>
        private static void LinkFacebookAccountForOverrideInPokerSuccess(LinkFacebookAccountResult obj)
        {
            Log("LinkFacebookAccountForOverrideSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                string playFabId = (string)customDatas[2];
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("PlayFabId", playFabId);
                PlayFabHelper.ExecuteCloudScript("OverrideFacebook", param, OverrideFacebookInPokerSuccess, OverrideFacebookInPokerFail, customDatas);
            }
        }

        /// <summary>
        /// Reads the failure callback from slot 1 of the new layout. This path reports Other and
        /// leaves loggedIn unchanged.
        /// </summary>
        private static void LinkFacebookAccountForOverrideInPokerFail(PlayFabError obj)
        {
            Log("LinkFacebookAccountForOverrideFail - " + obj.Error.ToString() + (string.IsNullOrEmpty(obj.ErrorMessage) ? string.Empty : ", " + obj.ErrorMessage));

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 3)
            {
                Error OnFail = ((Error)customDatas[1]);
                if (OnFail != null)
                {
                    OnFail(ErrorType.Other, "Link facebook fail");
                }
            }
        }

        /// <summary>
        /// Final success step. customData is the three-slot array from the link step, and slot 0 is
        /// the caller's success callback, invoked with no arguments. No null or length check is
        /// made on the array.
        /// </summary>
        private static void OverrideFacebookInPokerSuccess(object value, object customData)
        {
            Log("OverrideFacebookSuccess");

            EmptyResult onSuccessUnityAction = ((EmptyResult)((object[])customData)[0]);
            if (onSuccessUnityAction != null)
                onSuccessUnityAction();
        }

        /// <summary>
        /// Passes the cloud script's own error type and message to the caller unchanged. Earlier
        /// steps replace these with fixed text.
        /// </summary>
        private static void OverrideFacebookInPokerFail(ErrorType errorType, string msg, object customData)
        {
            Log("OverrideFacebookFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));

            Error onFailUnityAction = ((Error)((object[])customData)[1]);
            if (onFailUnityAction != null)
                onFailUnityAction(errorType, msg);
        }
        #endregion

        #region Unlink Accounts
        /// <summary>
        /// Public entry for unlinking. After the access check it starts the chain at index 0 with
        /// two new lists that every later step shares. A failed check reports its own ErrorType
        /// with an empty message. A null list reports Other. An empty list is not rejected here;
        /// UnlinkAccount finds index 0 at the end and reports that none succeeded.
        /// </summary>
        public static void UnlinkAccounts(List<AccountType> unlinks, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkAccounts");

            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                if (unlinks != null)
                {
                    List<AccountType> successAccounts = new List<AccountType>();
                    List<AccountType> failAccounts = new List<AccountType>();
                    UnlinkAccount(unlinks, 0, successAccounts, failAccounts, OnSuccess, OnFail);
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
                    OnFail(errorType, string.Empty);
            }
        }

        /// <summary>
        /// Walks unlinks by index, one account at a time. Each case either starts a request whose
        /// callback re-enters here with index + 1, or re-enters directly with index + 1. Requests
        /// never overlap, because the next one is only sent from the previous one's callback. A
        /// type listed twice is requested twice, and each outcome is recorded separately, so one
        /// type can end up in both lists.
        /// </summary>
        private static void UnlinkAccount(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            if(index < unlinks.Count)
            {
                switch(unlinks[index])
                {
                    case AccountType.AndroidDeviceID:
                    {
                        UnlinkAndroidDeviceID(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.Facebook:
                    {
                        UnlinkFacebookAccount(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.GameCenter:
                    {
                        UnlinkGameCenterAccount(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.GoogleAccount:
                    {
                        UnlinkGoogleAccount(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.IOSDeviceID:
                    {
                        UnlinkIOSDeviceID(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.Kongregate:
                    {
                        UnlinkKongregate(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    case AccountType.Steam:
                    {
                        UnlinkSteamAccount(unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    // Twitch, and any type without a case, skip straight to the next index and are
                    // recorded in neither list.
                    case AccountType.Twitch:
                    {
                        UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }

                    default:
                    {
                        UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
                        break;
                    }
                }
            }
            else
            {
                // Example: [Facebook, Twitch, Steam] where Facebook succeeds and Steam fails gives
                // OnSuccess([Facebook], [Steam]). Twitch appears in neither list.
                if (successAccounts.Count > 0)
                {
                    if (OnSuccess != null)
                        OnSuccess(successAccounts, failAccounts);
                }
                else
                {
                    // Also reached for an empty list, or when every entry was skipped.
                    // failAccounts is not passed to the caller on this path.
                    if (OnFail != null)
                        OnFail(ErrorType.Other, "None account unlink succeeded");
                }
            }
        }

        /// <summary>
        /// Each per-type method repeats the access check before its request. If the check fails,
        /// the entry is skipped without being added to either list, and the chain continues.
        /// </summary>
        private static void UnlinkAndroidDeviceID(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkAndroidDeviceID");

            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkAndroidDeviceIDRequest req = new UnlinkAndroidDeviceIDRequest();
                // Six-slot state array read back by the success handler and by UnlinkAccountFail:
                // list, index (boxed int), success list, fail list, OnSuccess, OnFail. Its order
                // must match those readers exactly.
                PlayFabClientAPI.UnlinkAndroidDeviceID(req, UnlinkAndroidDeviceIDSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern; its success handler also clears facebookInfo.
        /// </summary>
        private static void UnlinkFacebookAccount(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkFacebookAccount");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkFacebookAccountRequest req = new UnlinkFacebookAccountRequest();
                PlayFabClientAPI.UnlinkFacebookAccount(req, UnlinkFacebookAccountSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern, with UnlinkGameCenterAccountSuccess recording the result.
        /// </summary>
        private static void UnlinkGameCenterAccount(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkGameCenterAccount");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkGameCenterAccountRequest req = new UnlinkGameCenterAccountRequest();
                PlayFabClientAPI.UnlinkGameCenterAccount(req, UnlinkGameCenterAccountSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail});
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern, with UnlinkGoogleAccountSuccess recording the result.
        /// </summary>
        private static void UnlinkGoogleAccount(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkGoogleAccount");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkGoogleAccountRequest req = new UnlinkGoogleAccountRequest();
                PlayFabClientAPI.UnlinkGoogleAccount(req, UnlinkGoogleAccountSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern, with UnlinkIOSDeviceIDSuccess recording the result.
        /// </summary>
        private static void UnlinkIOSDeviceID(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkIOSDeviceID");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkIOSDeviceIDRequest req = new UnlinkIOSDeviceIDRequest();
                PlayFabClientAPI.UnlinkIOSDeviceID(req, UnlinkIOSDeviceIDSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern. Here the API call is UnlinkKongregate, while its request and
        /// result types carry the Account suffix.
        /// </summary>
        private static void UnlinkKongregate(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkKongregate");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkKongregateAccountRequest req = new UnlinkKongregateAccountRequest();
                PlayFabClientAPI.UnlinkKongregate(req, UnlinkKongregateSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Follows the same pattern, with UnlinkSteamAccountSuccess recording the result.
        /// </summary>
        private static void UnlinkSteamAccount(List<AccountType> unlinks, int index, List<AccountType> successAccounts, List<AccountType> failAccounts, AccountTypeListResult OnSuccess, Error OnFail)
        {
            Log("UnlinkSteamAccount");
            
            ErrorType errorType = PlayFabHelper.CheckAccess();
            if (errorType == ErrorType.None)
            {
                UnlinkSteamAccountRequest req = new UnlinkSteamAccountRequest();
                PlayFabClientAPI.UnlinkSteamAccount(req, UnlinkSteamAccountSuccess, UnlinkAccountFail, new object[] { unlinks, index, successAccounts, failAccounts, OnSuccess, OnFail });
            }
            else
            {
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// All success handlers share one shape: unpack the six slots, append a fixed type to
        /// successAccounts, and continue at index + 1. The appended type is hard-coded in each
        /// handler, not read from unlinks[index].
        /// </summary>
        private static void UnlinkAndroidDeviceIDSuccess(UnlinkAndroidDeviceIDResult obj)
        {
            Log("UnlinkAndroidDeviceIDSuccess");

            object[] customDatas = (object[])obj.CustomData;
            // If the array is missing or is not six slots long, the chain stops here and neither
            // caller callback is ever invoked.
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                // The lists are changed in place. The same List instances pass through every step
                // and are the ones OnSuccess finally receives.
                successAccounts.Add(AccountType.AndroidDeviceID);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape as the other success handlers, plus dropping the cached Facebook info.
        /// </summary>
        private static void UnlinkFacebookAccountSuccess(UnlinkFacebookAccountResult obj)
        {
            Log("UnlinkFacebookAccountSuccess");

            // Cleared before the CustomData check, so the cache is dropped even if the chain
            // cannot continue.
            facebookInfo = null;

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.Facebook);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape; records GameCenter.
        /// </summary>
        private static void UnlinkGameCenterAccountSuccess(UnlinkGameCenterAccountResult obj)
        {
            Log("UnlinkGameCenterAccountSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.GameCenter);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape; records GoogleAccount.
        /// </summary>
        private static void UnlinkGoogleAccountSuccess(UnlinkGoogleAccountResult obj)
        {
            Log("UnlinkGoogleAccountSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.GoogleAccount);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape; records IOSDeviceID.
        /// </summary>
        private static void UnlinkIOSDeviceIDSuccess(UnlinkIOSDeviceIDResult obj)
        {
            Log("UnlinkIOSDeviceIDSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.IOSDeviceID);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape; records Kongregate.
        /// </summary>
        private static void UnlinkKongregateSuccess(UnlinkKongregateAccountResult obj)
        {
            Log("UnlinkKongregateSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.Kongregate);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// Same shape; records Steam.
        /// </summary>
        private static void UnlinkSteamAccountSuccess(UnlinkSteamAccountResult obj)
        {
            Log("UnlinkSteamAccountSuccess");

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                successAccounts.Add(AccountType.Steam);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        
        /// <summary>
        /// One failure handler serves all seven request types. That works because it records
        /// unlinks[index], the type actually requested, rather than a fixed value. A failure never
        /// ends the chain; it only puts the entry into failAccounts and moves on.
        /// </summary>
        private static void UnlinkAccountFail(PlayFabError obj)
        {
            // Only the message is logged here, not the error code that the override chain's
            // handlers include.
            Log("UnlinkAccountFail - " + obj.ErrorMessage);

            object[] customDatas = (object[])obj.CustomData;
            if (customDatas != null && customDatas.Length == 6)
            {
                List<AccountType> unlinks = (List<AccountType>)customDatas[0];
                int index = (int)customDatas[1];
                List<AccountType> successAccounts = (List<AccountType>)customDatas[2];
                List<AccountType> failAccounts = (List<AccountType>)customDatas[3];
                AccountTypeListResult OnSuccess = (AccountTypeListResult)customDatas[4];
                Error OnFail = (Error)customDatas[5];

                // Example: with unlinks [GoogleAccount, Steam] and index 1, Steam is added and the
                // next call sees index 2, which ends the walk.
                failAccounts.Add(unlinks[index]);
                UnlinkAccount(unlinks, (index + 1), successAccounts, failAccounts, OnSuccess, OnFail);
            }
        }
        #endregion
    }
}
