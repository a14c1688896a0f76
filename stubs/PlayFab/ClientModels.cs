// Stand-in for the PlayFab client SDK and service (PlayFab.ClientModels): the requests and results of the client calls the game makes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only Specific is defined here, while PlayFab's enum also has Live and Latest.
    /// </summary>
    public enum CloudScriptRevisionOption { Specific }

    /// <summary>
    /// Only the account-info flag exists here, while PlayFab's parameters can also request
    /// inventory, statistics and title data.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; }
    public class GetPlayerCombinedInfoResultPayload { public UserAccountInfo AccountInfo; }

    public class LoginRequestCommon : PlayFabRequestCommon
    {
        public string TitleId;
        public bool CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }
    public class LoginWithAndroidDeviceIDRequest : LoginRequestCommon { public string AndroidDeviceId; }
    public class LoginWithCustomIDRequest : LoginRequestCommon { public string CustomId; }
    public class LoginWithEmailAddressRequest : LoginRequestCommon { public string Email, Password; }
    public class LoginWithFacebookRequest : LoginRequestCommon { public string AccessToken; }
    public class LoginWithGameCenterRequest : LoginRequestCommon { public string PlayerId; }
    public class LoginWithGoogleAccountRequest : LoginRequestCommon { public string ServerAuthCode; }
    public class LoginWithIOSDeviceIDRequest : LoginRequestCommon { public string DeviceId; }
    public class LoginWithKongregateRequest : LoginRequestCommon { public string KongregateId, AuthTicket; }
    public class LoginWithPlayFabRequest : LoginRequestCommon { public string Username, Password; }
    public class LoginWithSteamRequest : LoginRequestCommon { public string SteamTicket; }
    /// <summary>
    /// PlayFab's login result also carries an entity token and the last login time, which this one
    /// lacks.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId, SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UserAccountInfo
    {
        public string PlayFabId, Username;
        public UserTitleInfo TitleInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserFacebookInfo FacebookInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
        public UserGameCenterInfo GameCenterInfo;
        public UserGoogleInfo GoogleInfo;
        public UserIosDeviceInfo IosDeviceInfo;
        public UserKongregateInfo KongregateInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserSteamInfo SteamInfo;
    }
    public class UserTitleInfo { public string DisplayName; }
    public class UserCustomIdInfo { public string CustomId; }
    public class UserFacebookInfo { public string FacebookId, FullName; }
    public class UserAndroidDeviceInfo { public string AndroidDeviceId; }
    public class UserGameCenterInfo { public string GameCenterId; }
    public class UserGoogleInfo { public string GoogleId, GoogleEmail; }
    public class UserIosDeviceInfo { public string IosDeviceId; }
    public class UserKongregateInfo { public string KongregateId, KongregateName; }
    public class UserPrivateAccountInfo { public string Email; }
    public class UserSteamInfo { public string SteamId; }

    public class GetAccountInfoRequest : PlayFabRequestCommon { }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon { public string Username, Email, Password; }
    public class AddUsernamePasswordResult : PlayFabResultCommon { public string Username; }
    public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon { public string Email, TitleId; }
    public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }
    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; }
    public class LinkGameCenterAccountRequest : PlayFabRequestCommon { public string GameCenterId; }
    public class LinkGoogleAccountRequest : PlayFabRequestCommon { public string ServerAuthCode; }
    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon { public string DeviceId; }
    public class LinkKongregateAccountRequest : PlayFabRequestCommon { public string KongregateId, AuthTicket; }
    public class LinkSteamAccountRequest : PlayFabRequestCommon { public string SteamTicket; }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    public class LinkGameCenterAccountResult : PlayFabResultCommon { }
    public class LinkGoogleAccountResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class LinkKongregateAccountResult : PlayFabResultCommon { }
    public class LinkSteamAccountResult : PlayFabResultCommon { }

    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { }
    public class UnlinkFacebookAccountRequest : PlayFabRequestCommon { }
    public class UnlinkGameCenterAccountRequest : PlayFabRequestCommon { }
    public class UnlinkGoogleAccountRequest : PlayFabRequestCommon { }
    public class UnlinkIOSDeviceIDRequest : PlayFabRequestCommon { }
    public class UnlinkKongregateAccountRequest : PlayFabRequestCommon { }
    public class UnlinkSteamAccountRequest : PlayFabRequestCommon { }
    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkFacebookAccountResult : PlayFabResultCommon { }
    public class UnlinkGameCenterAccountResult : PlayFabResultCommon { }
    public class UnlinkGoogleAccountResult : PlayFabResultCommon { }
    public class UnlinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkKongregateAccountResult : PlayFabResultCommon { }
    public class UnlinkSteamAccountResult : PlayFabResultCommon { }

    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }
    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    /// <summary>
    /// Holds only the currency balances, while PlayFab's result also lists the item instances and
    /// the currency recharge times.
    /// </summary>
    public class GetUserInventoryResult : PlayFabResultCommon { public Dictionary<string, int> VirtualCurrency; }
    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    /// <summary>
    /// PlayFab's result also gives BalanceChange and the PlayFabId.
    /// </summary>
    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public string VirtualCurrency; public int Balance; }
    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon { public string ReceiptJson, Signature; }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }
    /// <summary>
    /// PlayFab's result also reports the revision that ran, its execution time and memory use, and
    /// whether the logs or the result were too large.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
        public ScriptExecutionError Error;
        public int APIRequestsIssued;
    }
    public class LogStatement { public string Level, Message; public object Data; }
    public class ScriptExecutionError { public string Error, Message, StackTrace; }

    [Serializable]
    public class PlayerLeaderboardEntry { public string PlayFabId, DisplayName; public int Position, StatValue; }
    public class PlayerStatisticVersion
    {
        public string StatisticName;
        public uint Version;
        public DateTime? ActivationTime, ScheduledActivationTime, ScheduledDeactivationTime, DeactivationTime;
    }
}
