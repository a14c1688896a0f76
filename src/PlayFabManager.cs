/*
 * Runs the login chain and wraps PlayFabMultiplayer_v1 calls for the game. Login logs in with a
 * custom ID and, if no account is saved, creates one and retries once. On success it fetches cloud
 * script versions, restores multiplayer and reads the Facebook data. isLoggingIn stays true until
 * that chain ends on any branch. The other methods turn plugin failures into null or false
 * callbacks and map leaderboard rows to VersusLeaderboardPlayer.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.PlayFabPhotonPlugin;
using PlayFab.ClientModels;

public class PlayFabManager : MonoSingleton<PlayFabManager>
{
    /// <summary>
    /// Used only by the first Login, when PlayFabAuthentication is not yet initialized.
    /// </summary>
    public string titleId = "TITLE";

    private bool isLoggingIn;
    private string savedFBId;

    /// <summary>
    /// Comes from PlayFabAuthentication, so it can be true while IsLoggingIn is still true (after
    /// login, before the Facebook data arrives).
    /// </summary>
    public bool IsLoggedIn
    {
        get { return PlayFabAuthentication.LoggedIn; }
    }

    public bool IsLoggingIn
    {
        get { return isLoggingIn; }
    }

    public bool HasFBDataSaved
    {
        get { return !string.IsNullOrEmpty(savedFBId); }
    }

    public string SavedFBId
    {
        get { return savedFBId; }
    }

    public void Login()
    {
        isLoggingIn = true;
        if (!PlayFabAuthentication.Initialized)
            PlayFabAuthentication.Init(titleId);
        PlayFabAuthentication.LoginWithCustomID(LoginSucceeded, LoginFailed);
    }

    private void LoginFailed(ErrorType errorType, string msg)
    {
        if (errorType == ErrorType.NoAccountSaved)
            PlayFabAuthentication.CreateAccount(customId => PlayFabAuthentication.LoginWithCustomID(LoginSucceeded, LoginFinished), LoginFinished);
        else
            LoginFinished(errorType, msg);
    }

    private void LoginSucceeded()
    {
        // A version-fetch error is ignored and the chain continues as if the versions had arrived.
        PlayFabAuthentication.GetCloudScriptVersions(CloudScriptVersionsReceived, (errorType, msg) => CloudScriptVersionsReceived());
    }

    private void CloudScriptVersionsReceived()
    {
        PlayFabMultiplayer_v1.Restore();
        PlayFabMultiplayer_v1.GetFacebookData(FacebookDataReceived, LoginFinished);
    }

    private void FacebookDataReceived(UserFacebookInfo facebookInfo)
    {
        // A null result leaves savedFBId as it was.
        if (facebookInfo != null)
            savedFBId = facebookInfo.FacebookId;
        isLoggingIn = false;
    }

    /// <summary>
    /// Every failure path ends here; the error is discarded and only the flag is cleared.
    /// </summary>
    private void LoginFinished(ErrorType errorType, string msg)
    {
        isLoggingIn = false;
    }

    public void UpdateFacebookData(string fbId, string fbName, Action onSuccess, Action onFail)
    {
        // savedFBId changes only on success; both callbacks may be null.
        PlayFabMultiplayer_v1.UpdateFacebookData(fbId, fbName, () =>
        {
            savedFBId = fbId;
            if (onSuccess != null)
                onSuccess();
        }, (errorType, msg) =>
        {
            if (onFail != null)
                onFail();
        });
    }

    public void UpdateLeaderboardScore(int tier, int delta)
    {
        // Arguments are passed as delta, then tier.
        PlayFabMultiplayer_v1.UpdateScore(delta, tier);
    }

    public void UpdateReplay(int rating, string replayJson)
    {
        PlayFabMultiplayer_v1.UpdatePower(rating, replayJson);
    }

    public void GetPlayers(IntRange firstRange, int firstCount, IntRange secondRange, int secondCount, Action<List<PlayerGameData>> callback)
    {
        // The callback is invoked without a null check and receives null on failure, which tells
        // failure apart from an empty list.
        PlayFabMultiplayer_v1.GetPlayers(firstRange.min, firstRange.max, firstCount, secondRange.min, secondRange.max, secondCount,
            players => callback(players), (errorType, msg) => callback(null));
    }

    public void GetLeaderboard(int tier, bool resettable, Action<bool, List<VersusLeaderboardPlayer>> callback)
    {
        // The bool is true on success; on failure the list is null.
        PlayFabMultiplayer_v1.GetLeaderboad(tier, resettable, players => callback(true, ToLeaderboardPlayers(players)), (errorType, msg) => callback(false, null));
    }

    public void GetPreviousLeaderboard(int tier, Action<bool, List<VersusLeaderboardPlayer>> callback)
    {
        PlayFabMultiplayer_v1.GetPreviousLeaderboad(tier, players => callback(true, ToLeaderboardPlayers(players)), (errorType, msg) => callback(false, null));
    }

    private static List<VersusLeaderboardPlayer> ToLeaderboardPlayers(List<PlayerLeaderboardData> players)
    {
        List<VersusLeaderboardPlayer> result = new List<VersusLeaderboardPlayer>();
        foreach (PlayerLeaderboardData data in players)
        {
            UserFacebookInfo facebookInfo = data.playerData.facebookInfo;
            // A name counts only if Facebook info exists and FullName is non-empty; otherwise the
            // PlayFab ID is shown. For example, a row with no Facebook info gets the PlayFab ID as
            // its name and a null facebookId.
            bool hasName = facebookInfo != null && !string.IsNullOrEmpty(facebookInfo.FullName);
            result.Add(new VersusLeaderboardPlayer
            {
                id = data.playerData.playfabId,
                facebookId = facebookInfo == null ? null : facebookInfo.FacebookId,
                pos = data.position,
                name = hasName ? facebookInfo.FullName : data.playerData.playfabId,
                points = data.score,
                isLocal = data.playerData.playfabId == PlayFabAuthentication.PlayFabId
            });
        }
        return result;
    }
}
