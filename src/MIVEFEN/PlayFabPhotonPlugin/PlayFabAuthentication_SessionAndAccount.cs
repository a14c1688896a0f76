/*
 * Wraps PlayFab client API calls and cloud scripts in callback-style methods for session tickets,
 * account info, display name, Facebook friends, server time, inventory and virtual currency. Each
 * public method first calls PlayFabHelper.CheckAccess, and any result other than ErrorType.None
 * goes straight to OnFail with an empty message and no network call. Otherwise the caller's
 * callbacks are packed into an object array sent as custom data, and the private success and fail
 * handlers read them back by position: index 0 is success and index 1 is failure, unless extra
 * data is placed in front. Account info and display name first pass through
 * PlayFabHelper.CheckSessionTicket before the client API call. Handlers that unpack the array do
 * nothing when it is null or has an unexpected length.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System;
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static partial class PlayFabAuthentication
    {

        #region SESSION TICKET

        /// <summary>
        /// Runs the "CheckSessionTicket" cloud script with no arguments, passing {OnSuccess,
        /// OnFail} along so the two handlers below can find the callbacks.
        /// </summary>
        public static void CheckSessionTicket(EmptyResult OnSuccess, Error OnFail)
        {
            Log("CheckSessionTicket");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("CheckSessionTicket", new Dictionary<string, object>(),
                                                 CheckSessionTicketSuccess,
                                                 CheckSessionTicketFail,
                                                 new object[] { OnSuccess, OnFail });
            }
            else
            {
                // Access errors are reported at once and synchronously, before any request is
                // sent.
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }
        /// <summary>
        /// The cloud script's return value is ignored, so success only means the script call
        /// completed without error.
        /// </summary>
        static void CheckSessionTicketSuccess(object value, object customData)
        {
            Log("CheckSessionTicketSuccess");
            object[] objs = (object[])customData;
            // The length 2 matches the array built in CheckSessionTicket, and index 0 holds
            // OnSuccess.
            if (objs != null && objs.Length == 2)
            {
                EmptyResult OnSuccess = (EmptyResult)objs[0];
                if (OnSuccess != null)
                    OnSuccess();
            }
        }
        static void CheckSessionTicketFail(ErrorType errorType, string msg, object customData)
        {
            // The message is appended only when non-empty, so msg "x" gives
            // "CheckSessionTicketFail - PlayFab, x" and an empty msg gives just
            // "CheckSessionTicketFail - PlayFab".
            Log("CheckSessionTicketFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(errorType, msg);
            }

        }
        #endregion

        #region SET SESSION TICKET

        /// <summary>
        /// Same pattern as CheckSessionTicket, but it runs the "SetSessionTicket" cloud script.
        /// </summary>
        public static void SetSessionTicket(EmptyResult OnSuccess, Error OnFail)
        {
            Log("SheckSessionTicket");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("SetSessionTicket", new Dictionary<string, object>(),
                                                 SetSessionTicketSuccess,
                                                 SetSessionTicketFail,
                                                 new object[] { OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }
        /// <summary>
        /// Ignores the script's return value and only signals completion through OnSuccess at index
        /// 0.
        /// </summary>
        static void SetSessionTicketSuccess(object value, object customData)
        {
            Log("SetSessionTicketSuccess");
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 2)
            {
                EmptyResult OnSuccess = (EmptyResult)objs[0];
                if (OnSuccess != null)
                    OnSuccess();
            }
        }
        /// <summary>
        /// Passes the error type and message through unchanged to OnFail at index 1.
        /// </summary>
        static void SetSessionTicketFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetSessionTicketFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(errorType, msg);
            }

        }
        #endregion

        #region ACCOUNT INFO STUFF

        /// <summary>
        /// Works in two stages: PlayFabHelper.CheckSessionTicket runs first, then the client
        /// GetAccountInfo call. The same {OnSuccess, OnFail} array is carried through both stages,
        /// so GetAccountInfoSuccess and GetAccountInfoFail read it from the result's CustomData.
        /// </summary>
        public static void GetAccountInfo(UserDataResult OnSuccess, Error OnFail)
        {
            Log("GetAccountInfo");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                PlayFabHelper.CheckSessionTicket(GetAccountInfoSessionSuccess,
                                                 GetAccountInfoSessionFail,
                                                 new object[] { OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }
        /// <summary>
        /// customData is forwarded untouched as the API call's custom data. The request sets no
        /// identifiers, and the reply arrives in GetAccountInfoSuccess or GetAccountInfoFail.
        /// </summary>
        static void GetAccountInfoSessionSuccess(object customData)
        {
            Log("GetAccountInfoSessionSuccess");
            PlayFab.ClientModels.GetAccountInfoRequest request = new PlayFab.ClientModels.GetAccountInfoRequest();
            PlayFabClientAPI.GetAccountInfo(request, GetAccountInfoSuccess, GetAccountInfoFail, customData);
        }

        /// <summary>
        /// A failed session check never reaches the account info call, and its error type and
        /// message are handed to OnFail unchanged.
        /// </summary>
        static void GetAccountInfoSessionFail(ErrorType errorType, string msg, object customData)
        {
            Log("CheckSessionTicketFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(errorType, msg);
            }
        }
        /// <summary>
        /// Builds a UserData from the reply. The display name comes from TitleInfo, and the code
        /// reads AccountInfo and TitleInfo without checking them. It then adds one entry per linked
        /// login that is present, always in the same order, so an account with a custom ID and a
        /// Google link yields [CustomIdInfo, GoogleInfo]. Nothing is built when OnSuccess is null.
        /// </summary>
        static void GetAccountInfoSuccess(PlayFab.ClientModels.GetAccountInfoResult obj)
        {
            Log("GetAccountInfoSuccess");
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                UserDataResult OnSuccess = (UserDataResult)objs[0];
                if (OnSuccess != null)
                {
                    UserData userData = new UserData();
                    userData.displayName = obj.AccountInfo.TitleInfo.DisplayName;
                    userData.accountInfoList = new List<AccountInfo>();

                    if (obj.AccountInfo.AndroidDeviceInfo != null)
                        userData.accountInfoList.Add(new AndroidDeviceInfo()
                        {
                            deviceID = obj.AccountInfo.AndroidDeviceInfo.AndroidDeviceId
                        });

                    if (obj.AccountInfo.CustomIdInfo != null)
                        userData.accountInfoList.Add(new CustomIdInfo()
                        {
                            customID = obj.AccountInfo.CustomIdInfo.CustomId
                        });

                    if (obj.AccountInfo.FacebookInfo != null)
                        userData.accountInfoList.Add(new FacebookInfo()
                        {
                            facebookID = obj.AccountInfo.FacebookInfo.FacebookId,
                            facebookFullName = obj.AccountInfo.FacebookInfo.FullName
                        });

                    if (obj.AccountInfo.GameCenterInfo != null)
                        userData.accountInfoList.Add(new GameCenterInfo()
                        {
                            gameCenterID = obj.AccountInfo.GameCenterInfo.GameCenterId
                        });

                    if (obj.AccountInfo.GoogleInfo != null)
                        userData.accountInfoList.Add(new GoogleInfo()
                        {
                            googleID = obj.AccountInfo.GoogleInfo.GoogleId,
                            mail = obj.AccountInfo.GoogleInfo.GoogleEmail
                        });

                    if (obj.AccountInfo.IosDeviceInfo != null)
                        userData.accountInfoList.Add(new IosDeviceInfo()
                        {
                            iosDeviceInfoID = obj.AccountInfo.IosDeviceInfo.IosDeviceId
                        });

                    if (obj.AccountInfo.KongregateInfo != null)
                        userData.accountInfoList.Add(new KongregateInfo()
                        {
                            iosDeviceInfoID = obj.AccountInfo.KongregateInfo.KongregateId,
                            name = obj.AccountInfo.KongregateInfo.KongregateName
                        });

                    // The PlayFab username counts only when it is non-empty, while the other links
                    // are only tested for null.
                    if (!string.IsNullOrEmpty(obj.AccountInfo.Username))
                        userData.accountInfoList.Add(new PlayfabInfo()
                        {
                            username = obj.AccountInfo.Username
                        });

                    // An email entry needs both PrivateInfo and its Email to be non-null.
                    if ((obj.AccountInfo.PrivateInfo != null) && (obj.AccountInfo.PrivateInfo.Email != null))
                        userData.accountInfoList.Add(new EmailInfo()
                        {
                            email = obj.AccountInfo.PrivateInfo.Email
                        });

                    if (obj.AccountInfo.SteamInfo != null)
                        userData.accountInfoList.Add(new SteamInfo()
                        {
                            steamId = obj.AccountInfo.SteamInfo.SteamId
                        });

                    OnSuccess(userData);
                }
            }
        }
        /// <summary>
        /// Every API failure is reported as ErrorType.PlayFab together with the server's error
        /// message.
        /// </summary>
        static void GetAccountInfoFail(PlayFab.PlayFabError obj)
        {
            Log("GetAccountInfoFail - " + obj.ErrorMessage);
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage);
            }
        }
        #endregion

        #region DISPLAY NAME

        /// <summary>
        /// Rejects a null or empty name with ErrorType.InvalidParams before any session check. A
        /// valid name travels as the three-element array {newName, OnSuccess, OnFail}.
        /// </summary>
        public static void SetDisplayName(string newName, EmptyResult OnSuccess, Error OnFail)
        {
            Log("SetDisplayName");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                if (!string.IsNullOrEmpty(newName))
                {
                    PlayFabHelper.CheckSessionTicket(SetDisplayNameSessionSuccess,
                                                 SetDisplayNameSessionFail,
                                                 new object[] { newName, OnSuccess, OnFail });
                }
                else
                {
                    if (OnFail != null)
                        OnFail(ErrorType.InvalidParams, string.Empty);
                }
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }

        /// <summary>
        /// Takes the name from index 0 and repacks only the two callbacks, so the update handlers
        /// can use the usual two-element layout with success at index 0.
        /// </summary>
        static void SetDisplayNameSessionSuccess(object customData)
        {
            Log("SetDisplayNameSuccess");
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 3)
            {
                string newName = (string)objs[0];

                PlayFab.ClientModels.UpdateUserTitleDisplayNameRequest request = new PlayFab.ClientModels.UpdateUserTitleDisplayNameRequest();
                request.DisplayName = newName;
                // The new array {OnSuccess, OnFail} becomes the CustomData seen by
                // UpdateUserTitleDisplayNameSuccess and UpdateUserTitleDisplayNameFail.
                PlayFabClientAPI.UpdateUserTitleDisplayName(request, UpdateUserTitleDisplayNameSuccess, UpdateUserTitleDisplayNameFail, new object[] { objs[1], objs[2] });
            }
        }

        /// <summary>
        /// The name sits at index 0 here, which shifts OnFail to index 2 and makes the expected
        /// length 3.
        /// </summary>
        static void SetDisplayNameSessionFail(ErrorType errorType, string msg, object customData)
        {
            Log("SetDisplayNameFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (objs != null && objs.Length == 3)
            {
                Error OnFail = (Error)objs[2];
                if (OnFail != null)
                    OnFail(errorType, msg);
            }
        }

        /// <summary>
        /// Stores the display name the server returned in the shared displayName field before
        /// looking for callbacks, so the field updates even when no callback can be found.
        /// </summary>
        static void UpdateUserTitleDisplayNameSuccess(PlayFab.ClientModels.UpdateUserTitleDisplayNameResult obj)
        {
            Log("UpdateUserTitleDisplayNameSuccess");
            displayName = obj.DisplayName;
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                EmptyResult OnSuccess = (EmptyResult)objs[0];
                if (OnSuccess != null)
                    OnSuccess();
            }
        }

        static void UpdateUserTitleDisplayNameFail(PlayFab.PlayFabError obj)
        {
            Log("UpdateUserTitleDisplayNameFail - " + obj.ErrorMessage);
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                {
                    // A name already in use becomes ErrorType.NameNotAvailable with an empty
                    // message, and every other error keeps the PlayFab message.
                    if (obj.Error == PlayFabErrorCode.UsernameNotAvailable)
                        OnFail(ErrorType.NameNotAvailable, string.Empty);
                    else
                        OnFail(ErrorType.PlayFab, obj.ErrorMessage);
                }
            }

        }
        #endregion

        #region FACEBOOK

        /// <summary>
        /// Runs the "GetFacebookFriends" cloud script. Its JSON reply splits friends into those
        /// with data (userList) and those without (userWithoutDataList).
        /// </summary>
        public static void GetFacebookFriends(FacebookUserPOkerDataListResult OnSuccess, Error OnFail)
        {
            Log("GetFacebookFriends");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                PlayFabHelper.ExecuteCloudScript("GetFacebookFriends", new Dictionary<string, object>(),
                                                 GetFacebookFriendsSuccess,
                                                 GetFacebookFriendsFail,
                                                 new object[] { OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }

        static void GetFacebookFriendsSuccess(object value, object customData)
        {
            Log("GetFacebookFriendsSuccess");
            object[] objs = (object[])customData;
            if (customData != null && objs.Length == 2)
            {
                FacebookUserPOkerDataListResult OnSuccess = (FacebookUserPOkerDataListResult)objs[0];
                // The reply's string form is parsed with Unity's JsonUtility, which fills only
                // fields whose names match the JSON keys.
                FacebookUserPokerDataList friendList = UnityEngine.JsonUtility.FromJson<FacebookUserPokerDataList>(value.ToString());

                //Security Against null string values
                for (int i = 0; i < friendList.userList.Count; i++)
                    friendList.userList[i] = CheckFacebookUserPokerData(friendList.userList[i]);

                // When some friends lack data, a second cloud script receives them under the
                // "Users" key, carrying {friendList, OnSuccess, OnFail}. When none lack data,
                // userList goes straight to OnSuccess.
                if (friendList.userWithoutDataList.Count > 0)
                {
                    //Get Facebook friends UserData
                    Dictionary<string, object> customData_2 = new Dictionary<string, object>();
                    customData_2.Add("Users", friendList.userWithoutDataList);
                    PlayFabHelper.ExecuteCloudScript("GetFacebookFriendsUserData", customData_2,
                                                     GetFacebookFriendsUserPokerDataSuccess,
                                                     GetFacebookFriendsUserDataFail,
                                                     new object[] { friendList, objs[0], objs[1] });
                }
                else
                {
                    if (OnSuccess != null)
                        OnSuccess(friendList.userList);
                }
            }
        }

        /// <summary>
        /// Turns null soft, avatarId and bestTrophie into empty strings. The caller stores the
        /// returned value back into the list, which keeps the change whether FacebookUserPokerData
        /// is a class or a struct.
        /// </summary>
        static FacebookUserPokerData CheckFacebookUserPokerData(FacebookUserPokerData userData)
        {
            if (userData.soft == null)
                userData.soft = string.Empty;
            if (userData.avatarId == null)
                userData.avatarId = string.Empty;
            if (userData.bestTrophie == null)
                userData.bestTrophie = string.Empty;
            return userData;
        }

        /// <summary>
        /// Uses the two-element array from GetFacebookFriends, so OnFail is at index 1.
        /// </summary>
        static void GetFacebookFriendsFail(ErrorType errorType, string msg, object customData)
        {
            Log("GetFacebookFriendsFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (customData != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(errorType, msg);
            }
        }

        static void GetFacebookFriendsUserPokerDataSuccess(object value, object customData)
        {
            Log("GetFacebookFriendsUserDataSuccess");
            object[] objs = (object[])customData;
        }

        /// <summary>
        /// Reads the three-element array built in GetFacebookFriendsSuccess, so OnFail is at index
        /// 2, and it prefixes the message so the caller can tell this failure from the first
        /// script's.
        /// </summary>
        static void GetFacebookFriendsUserDataFail(ErrorType errorType, string msg, object customData)
        {
            Log("GetFacebookFriendsUserDataFail - " + errorType.ToString() + (string.IsNullOrEmpty(msg) ? string.Empty : ", " + msg));
            object[] objs = (object[])customData;
            if (customData != null && objs.Length == 3)
            {
                Error OnFail = (Error)objs[2];
                if (OnFail != null)
                    OnFail(errorType, "GetFacebookFriendsUserDataFail fail: " + msg);
            }
        }
        #endregion

        #region DATEA AND TIME

        /// <summary>
        /// Asks PlayFab for the server time, with only the access check and no session ticket
        /// check.
        /// </summary>
        public static void GetTime(DateTimeResult OnSuccess, Error OnFail)
        {
            Log("GetTime");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                GetTimeRequest request = new GetTimeRequest();
                PlayFabClientAPI.GetTime(request, GetTimeSuccess, GetTimeFail, new object[] { OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                    OnFail(error, string.Empty);
            }
        }
        /// <summary>
        /// Hands the server's time value straight to the caller's DateTimeResult.
        /// </summary>
        static void GetTimeSuccess(GetTimeResult obj)
        {
            Log("GetTimeSuccess");
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                DateTimeResult OnSuccess = (DateTimeResult)objs[0];
                if (OnSuccess != null)
                    OnSuccess(obj.Time);
            }
        }
        /// <summary>
        /// Like the other direct API calls, a failure reaches OnFail as ErrorType.PlayFab with the
        /// server message.
        /// </summary>
        static void GetTimeFail(PlayFabError obj)
        {
            Log("GetTimeFail - " + obj.ErrorMessage);
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage);
            }
        }
        #endregion

        #region INVENTORY && CURRENCY

		/// <summary>
		/// Fetches the player's inventory and passes the whole GetUserInventoryResult to the caller
		/// without converting it.
		/// </summary>
		public static void GetUserInventory(Action<GetUserInventoryResult> OnSuccess, Error OnFail)
		{
            Log("GetUserInventory");
			ErrorType error = PlayFabHelper.CheckAccess();
			if(error == ErrorType.None)
			{
				GetUserInventoryRequest request = new GetUserInventoryRequest ();
				PlayFabClientAPI.GetUserInventory (request, GetUserInventorySuccess, GetUserInventoryFail, new object[] { OnSuccess, OnFail });
			}
			else
			{
				if (OnFail != null)
					OnFail (error, string.Empty);
			}
		}

		/// <summary>
		/// OnSuccess is stored in the array as Action&lt;GetUserInventoryResult&gt;, and the cast
		/// must match that type.
		/// </summary>
		static void GetUserInventorySuccess(GetUserInventoryResult obj)
		{
            Log("GetUserInventorySuccess");
			object[] objs = (object[])obj.CustomData;
			if (objs != null && objs.Length == 2)
			{
				Action<GetUserInventoryResult> OnSuccess = (Action<GetUserInventoryResult>)objs [0];
				if (OnSuccess != null)
					OnSuccess (obj);
			}
		}
		static void GetUserInventoryFail (PlayFabError obj)
		{
            Log("GetUserInventoryFail - " + obj.ErrorMessage);
			object[] objs = (object[])obj.CustomData;
			if (objs != null && objs.Length == 2)
			{
				Error OnFail = (Error)objs[1];
				if (OnFail != null)
					OnFail (ErrorType.PlayFab, obj.ErrorMessage);
			}
		}

		/// <summary>
		/// Sends the currency code and amount exactly as given, with no local check of either, and
		/// the server's answer decides success.
		/// </summary>
		public static void AddUserVirtualCurrencyRequest(string virtualCurrency, int amount, Action<ModifyUserVirtualCurrencyResult> OnSuccess, Error OnFail)
		{
            Log("AddUserVirtualCurrencyRequest");
			ErrorType error = PlayFabHelper.CheckAccess();
			if(error == ErrorType.None)
			{
				AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest ();
				request.VirtualCurrency = virtualCurrency;
				request.Amount = amount;
				PlayFabClientAPI.AddUserVirtualCurrency (request, AddUserVirtualCurrencySuccess, AddUserVirtualCurrencyFail, new object[] { OnSuccess, OnFail });
			}
			else
			{
				if (OnFail != null)
					OnFail (error, string.Empty);
			}
		}

		/// <summary>
		/// Passes the raw ModifyUserVirtualCurrencyResult on to the caller.
		/// </summary>
		static void AddUserVirtualCurrencySuccess(ModifyUserVirtualCurrencyResult obj)
		{
            Log("AddUserVirtualCurrencySuccess");
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Action<ModifyUserVirtualCurrencyResult> OnSuccess = (Action<ModifyUserVirtualCurrencyResult>)objs[0];
                if (OnSuccess != null)
                    OnSuccess(obj);
            }
		}
		/// <summary>
		/// Failures are reported as ErrorType.PlayFab with the server message, and OnFail is at
		/// index 1.
		/// </summary>
		static void AddUserVirtualCurrencyFail (PlayFabError obj)
		{
            Log("AddUserVirtualCurrencyFail - " + obj.ErrorMessage);
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage);
            }
		}

		/// <summary>
		/// Mirrors AddUserVirtualCurrencyRequest, but builds a SubtractUserVirtualCurrencyRequest
		/// from the same code and amount.
		/// </summary>
		public static void SubtractUserVirtualCurrency(string virtualCurrency, int amount, Action<ModifyUserVirtualCurrencyResult> OnSuccess, Error OnFail)
		{
            Log("SubtractUserVirtualCurrency");
			ErrorType error = PlayFabHelper.CheckAccess();
			if(error == ErrorType.None)
			{
				SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest ();
				request.VirtualCurrency = virtualCurrency;
				request.Amount = amount;
				PlayFabClientAPI.SubtractUserVirtualCurrency (request, SubtractUserVirtualCurrencySuccess, SubtractUserVirtualCurrencyFail, new object[] { OnSuccess, OnFail });
			}
			else
			{
				if (OnFail != null)
					OnFail (error, string.Empty);
			}
		}

		/// <summary>
		/// Forwards the subtraction result to OnSuccess at index 0.
		/// </summary>
		static void SubtractUserVirtualCurrencySuccess(ModifyUserVirtualCurrencyResult obj)
		{
            Log("AddUserVirtualCurrencySuccess");
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Action<ModifyUserVirtualCurrencyResult> OnSuccess = (Action<ModifyUserVirtualCurrencyResult>)objs[0];
                if (OnSuccess != null)
                    OnSuccess(obj);
            }
		}
		/// <summary>
		/// Reports a failed subtraction as ErrorType.PlayFab to OnFail at index 1.
		/// </summary>
		static void SubtractUserVirtualCurrencyFail (PlayFabError obj)
		{
            Log("AddUserVirtualCurrencyFail - " + obj.ErrorMessage);
            object[] objs = (object[])obj.CustomData;
            if (objs != null && objs.Length == 2)
            {
                Error OnFail = (Error)objs[1];
                if (OnFail != null)
                    OnFail(ErrorType.PlayFab, obj.ErrorMessage);
            }
		}
        #endregion
    }

}
