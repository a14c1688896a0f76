/*
 * Implements IConnectivity for Windows Store builds by forwarding each call to the static
 * ConnectivityWSA methods.
 */
using UnityEngine;

namespace MIVEFEN.Connectivity.Internal
{
    public class ConnectivitySetterWSA : IConnectivity
    {
        public void Init()
        {
            ConnectivityWSA.Init();
        }

        public bool IsConnected()
        {
            return ConnectivityWSA.IsConnected();
        }

        public bool IsConnectedWifi()
        {
            return ConnectivityWSA.IsConnectedWifi();
        }

        public bool IsConnectedMobile()
        {
            return ConnectivityWSA.IsConnectedMobile();
        }

        /// <summary>
        /// Always returns false, without asking ConnectivityWSA.
        /// </summary>
        public bool IsConnectedFast()
        {
            return false;
        }

        public void Deregister()
        {
            ConnectivityWSA.Deregister();
        }

        public void Register()
        {
            ConnectivityWSA.Register();
        }
    }
}
