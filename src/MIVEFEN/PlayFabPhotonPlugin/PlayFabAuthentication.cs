/*
 * Keeps one process-wide sign-in state in private static fields that every part of this partial
 * class shares, and sends its diagnostic text through PlayFabHelper.
 */
using PlayFab;
using PlayFab.ClientModels;
using MIVEFEN.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;


namespace MIVEFEN.PlayFabPhotonPlugin {
    public static partial class PlayFabAuthentication
    {
        private static string sessionTicket;
        private static FacebookInfo? facebookInfo;
        private static string displayName;
        private static string userName;
        private static string playFabId;
        private static string customId;
        /// <summary>
        /// Both flags start false.
        /// </summary>
        private static bool initialized;
        private static bool loggedIn;

        /// <summary>
        /// Tags each line with ScriptType.PlayFabAuthentication.
        /// </summary>
        private static void Log(string text)
        {
            PlayFabHelper.Log(text, ScriptType.PlayFabAuthentication);
        }
    }

}
