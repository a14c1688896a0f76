/*
 * Static, process-wide switches for plugin logging and a request time limit, plus callbacks for
 * connectivity checks and log output.
 */
using UnityEngine;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static class PlayFabPluginSettings
    {
        public static bool LogEnable { get; set; }
        public static bool ServerLogEnable { get; set; }
        public static float MaxRequestTime { get; set; }
        public static InternetConnectionResult CheckInternetConnection;
        public static StringResult LogAction;
    }
}
