// Stand-in for the PlayFab client SDK and service (PlayFab): the client calls the game makes, answered by the in-memory service.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using S = PlayFab.PlayFabStandIn;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("CustomId", request.CustomId, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("AndroidDevice", request.AndroidDeviceId, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("IOSDevice", request.DeviceId, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        /// <summary>
        /// The access token itself is stored as the link key here, while the real service checks it
        /// with Facebook and links the Facebook user id instead.
        /// </summary>
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("Facebook", request.AccessToken, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("GameCenter", request.PlayerId, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        /// <summary>
        /// The server auth code itself is stored as the key, while the real service redeems it with
        /// Google for the player's Google account id.
        /// </summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("Google", request.ServerAuthCode, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        /// <summary>
        /// The auth ticket is only checked for being non-empty, while the real service verifies it
        /// with Kongregate.
        /// </summary>
        public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("Kongregate", string.IsNullOrEmpty(request.AuthTicket) ? null : request.KongregateId, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        /// <summary>
        /// The ticket itself is the key, so a new ticket finds no account and creates or fails,
        /// while the real service validates it with Steam and keys on the Steam id.
        /// </summary>
        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.Login("Steam", request.SteamTicket, request.CreateAccount, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.LoginWithPassword(S.accounts.Find(a => a.Email != null && a.Email == request.Email), request.Password, PlayFabErrorCode.InvalidEmailOrPassword, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => S.LoginWithPassword(S.accounts.Find(a => a.Username != null && a.Username == request.Username), request.Password, PlayFabErrorCode.InvalidUsernameOrPassword, request.InfoRequestParameters), resultCallback, errorCallback, customData);

        /// <summary>
        /// Sends no email and only checks that some account has the address, while the real service
        /// emails the player a recovery link.
        /// </summary>
        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, false, () => { if (string.IsNullOrEmpty(request.Email) || !S.accounts.Exists(a => a.Email == request.Email)) throw new S.Failure(PlayFabErrorCode.AccountNotFound, "No account has this email address"); return new SendAccountRecoveryEmailResult(); }, resultCallback, errorCallback, customData);

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new GetAccountInfoResult { AccountInfo = S.AccountInfo(S.current) }, resultCallback, errorCallback, customData);

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new AddUsernamePasswordResult { Username = S.AddUsernamePassword(request.Username, request.Email, request.Password) }, resultCallback, errorCallback, customData);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new UpdateUserTitleDisplayNameResult { DisplayName = S.SetDisplayName(request.DisplayName) }, resultCallback, errorCallback, customData);

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("AndroidDevice", request.AndroidDeviceId); return new LinkAndroidDeviceIDResult(); }, resultCallback, errorCallback, customData);

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("Facebook", request.AccessToken); return new LinkFacebookAccountResult(); }, resultCallback, errorCallback, customData);

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("GameCenter", request.GameCenterId); return new LinkGameCenterAccountResult(); }, resultCallback, errorCallback, customData);

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("Google", request.ServerAuthCode); return new LinkGoogleAccountResult(); }, resultCallback, errorCallback, customData);

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("IOSDevice", request.DeviceId); return new LinkIOSDeviceIDResult(); }, resultCallback, errorCallback, customData);

        public static void LinkKongregate(LinkKongregateAccountRequest request, Action<LinkKongregateAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("Kongregate", string.IsNullOrEmpty(request.AuthTicket) ? null : request.KongregateId); return new LinkKongregateAccountResult(); }, resultCallback, errorCallback, customData);

        public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Link("Steam", request.SteamTicket); return new LinkSteamAccountResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("AndroidDevice"); return new UnlinkAndroidDeviceIDResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("Facebook"); return new UnlinkFacebookAccountResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkGameCenterAccount(UnlinkGameCenterAccountRequest request, Action<UnlinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("GameCenter"); return new UnlinkGameCenterAccountResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("Google"); return new UnlinkGoogleAccountResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkIOSDeviceID(UnlinkIOSDeviceIDRequest request, Action<UnlinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("IOSDevice"); return new UnlinkIOSDeviceIDResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkKongregate(UnlinkKongregateAccountRequest request, Action<UnlinkKongregateAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("Kongregate"); return new UnlinkKongregateAccountResult(); }, resultCallback, errorCallback, customData);

        public static void UnlinkSteamAccount(UnlinkSteamAccountRequest request, Action<UnlinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { S.Unlink("Steam"); return new UnlinkSteamAccountResult(); }, resultCallback, errorCallback, customData);

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new GetTitleDataResult { Data = S.TitleData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) }, resultCallback, errorCallback, customData);

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new GetTimeResult { Time = S.UtcNow() }, resultCallback, errorCallback, customData);

        /// <summary>
        /// Only virtual currency balances come back, with no item instances, unlike the real call,
        /// which also lists the player's items.
        /// </summary>
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(S.current.Currency) }, resultCallback, errorCallback, customData);

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new ModifyUserVirtualCurrencyResult { VirtualCurrency = request.VirtualCurrency, Balance = S.ChangeCurrency(request.VirtualCurrency, Math.Abs(request.Amount)) }, resultCallback, errorCallback, customData);

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => new ModifyUserVirtualCurrencyResult { VirtualCurrency = request.VirtualCurrency, Balance = S.ChangeCurrency(request.VirtualCurrency, -Math.Abs(request.Amount)) }, resultCallback, errorCallback, customData);

        /// <summary>
        /// Every receipt is rejected with InvalidReceipt here, whatever it holds, while the real
        /// service validates the purchase with Google Play.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => { throw new S.Failure(PlayFabErrorCode.InvalidReceipt, "The receipt is not valid: the purchase is not paid"); }, resultCallback, errorCallback, customData);

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
            => S.Call(request, true, () => CloudScript.Run(request), resultCallback, errorCallback, customData);
    }
}
