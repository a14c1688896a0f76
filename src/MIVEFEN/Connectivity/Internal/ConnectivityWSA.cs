/*
 * Gives Windows Store connectivity checks, all answered from Unity's reachability flag, where
 * Init, Register and Deregister do nothing. NetworkStateReceiver turns a string notification into
 * a bool event that ConnectivityBase relays.
 */
using System;
using UnityEngine;

namespace MIVEFEN.Connectivity.Internal
{
    public class ConnectivityWSA
    {
        public static void Init()
        {
            // NOP; not implemented, can be added according to WSA plugin.
        }

        public static bool IsConnected()
        {
            // Any reachable network counts, whatever its type, so the four checks always agree.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool IsConnectedWifi()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool IsConnectedMobile()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool IsConnectedFast()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void Register()
        {
            // NOP; not implemented, can be added according to WSA plugin.
        }

        public static void Deregister()
        {
            // NOP; not implemented, can be added according to WSA plugin.
        }
    }

    public class NetworkStateReceiver : MonoBehaviour
    {
        public static event Action<bool> onNetworkStateChangeEvent;

        /// <summary>
        /// Only the exact string "1" means connected; "0", "true" or any other text is reported as
        /// disconnected. Nothing is read when no handler is subscribed.
        /// </summary>
        public void NetworkStateChange(string isConnectedString)
        {
            if (onNetworkStateChangeEvent != null)
            {
                bool isConnected = false;
                if (isConnectedString.Equals("1"))
                {
                    isConnected = true;
                }
                onNetworkStateChangeEvent(isConnected);
            }
        }
    }
}
