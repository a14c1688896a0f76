/*
 * Declares the plugin's shared data types: a struct that pairs a display name with a list of
 * PlayFab account info entries, an enum of plugin script kinds, and callback delegates that hand
 * user data, leaderboard rows, strings, string lists or string dictionaries to their callers.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
	public struct UserData
	{
		public string displayName;
		/// <summary>
		/// A struct holding a List reference is copied shallowly, so copies of a UserData share one
		/// list instance.
		/// </summary>
		public List<AccountInfo> accountInfoList;
	}
	public enum ScriptType
	{
		PlayFabAuthentication,
		PlayFabLeaderboards,
		RegionHelper,
		Helper,
		ArchiveFileManager,
		PlayerPrefsData,
		PlayerPrefsManager,
		PlayFabFriends,
		PlayFabTournament,
		PlayFabPurchase,
		PlayFabGuild,
		PlayFabMultiplayer_v1

	}
	public delegate void UserFacebookInfoResult(UserFacebookInfo userFacebookInfo);
	public delegate void UserDataResult(UserData userData);
	public delegate void UserListResult(List<UserLeaderboardData> userList);
	public delegate void StringResult(string text);
	public delegate void StringListResult(List<string> list);
	public delegate void StringDictionaryResult(Dictionary<string, string> stringDictionary);
}
