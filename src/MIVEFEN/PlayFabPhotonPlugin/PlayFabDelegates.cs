/*
 * Callback signatures for the PlayFab/Photon plugin calls. Success delegates carry the result, and
 * error delegates carry an ErrorType and a message. The customData variants also pass an object
 * through alongside the result or error. InternetConnectionResult is the only one that returns a
 * value (a bool) instead of void.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.PlayFabPhotonPlugin
{
	public delegate void Error(ErrorType errorType, string msg);
	public delegate void EmptyResult();
	public delegate void IntResult(int value);
	public delegate void DateTimeResult(DateTime time);
	public delegate bool InternetConnectionResult();
	public delegate void CustomDataResult(object customData);
	public delegate void CustomDataError(ErrorType errorType, string msg, object customData);
	public delegate void CloudScriptResult(object value, object customData);
	public delegate void RunPhpScriptResult(PhpResult result, object customData);
	public delegate void AccountTypeResult(AccountType accountType);
	/// <summary>
	/// Reports, in one call, which account types succeeded and which failed.
	/// </summary>
	public delegate void AccountTypeListResult(List<AccountType> successList, List<AccountType> failList);
	public delegate void AuthenticationSuccess(AccountType accountType, object customData);
	public delegate void AuthenticationFail(AccountType accountType, ErrorType errorType, string msg, object customData);
	public delegate void LinkFacebookError(ErrorType errorType, string msg, FacebookUserData? userData);
	public delegate void LinkFacebookPokerError(ErrorType errorType, string msg, FacebookUserPokerData? userData);
	public delegate void FacebookUserPOkerDataListResult(List<FacebookUserPokerData> userList);
	public delegate void PlayerGameDataListResult(List<PlayerGameData> players);
	public delegate void PlayerLeaderboardDataListResult(List<PlayerLeaderboardData> players);
}
