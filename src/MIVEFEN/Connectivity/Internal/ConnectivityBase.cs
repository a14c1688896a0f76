/*
 * Relays network state changes from a single NetworkStateReceiver object to subscribers of its own
 * static event. Also gives iOS connectivity checks based on Unity's reachability flag.
 */
using System;
using UnityEngine;
using AOT;

namespace MIVEFEN.Connectivity.Internal
{
    public class ConnectivityBase : MonoBehaviour
    {
        private static string logTag = "[ConnectivityBase] ";
        public static event Action<bool> onNetworkStateChangeEvent;

        /// <summary>
        /// Creates the receiver object only if none exists and marks it to survive scene loads.
        /// Each call adds another handler to the receiver's static event, so calling this twice
        /// forwards every change twice.
        /// </summary>
        protected void InitInternal()
        {
            // setup your NetworkStateChange listener
            var networkStateReceiver = UnityEngine.Object.FindObjectOfType<NetworkStateReceiver>();
            if (networkStateReceiver == null)
            {
                GameObject receiverObject = new GameObject("NetworkStateReceiver");
                DontDestroyOnLoad(receiverObject);
                receiverObject.AddComponent<NetworkStateReceiver>();
            }
            NetworkStateReceiver.onNetworkStateChangeEvent += OnNetworkStateChangeEvent;
        }


        void OnNetworkStateChangeEvent(bool isConnected)
        {
            // Forwarded only when something has subscribed.
            if (onNetworkStateChangeEvent != null)
            {
                onNetworkStateChangeEvent(isConnected);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
        }
    }

    public class ConnectivityIos
    {
        public static void init()
        {
        }

        /// <summary>
        /// All four checks use the same reachability test, so Wi-Fi, mobile and fast connections
        /// are not told apart; any reachable network returns true.
        /// </summary>
        public static bool isConnected()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool isConnectedWifi()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool isConnectedMobile()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool isConnectedFast()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
