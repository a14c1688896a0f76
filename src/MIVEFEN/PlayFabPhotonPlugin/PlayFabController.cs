/*
 * Persistent Unity component that relays the application's pause and quit events to two public
 * delegates. Both start as no-op lambdas, so the events can fire safely before anything
 * subscribes.
 */
using UnityEngine;
using PlayFab;
using System;
namespace MIVEFEN.PlayFabPhotonPlugin
{
    class PlayFabController : MonoBehaviour
    {

        public Action onApplicationQuit = new Action(() => { });

        public Action<bool> onApplicationPause = new Action<bool>((bool pause) => { });

        void Awake()
        {
            // Keeps the relay alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        static System.Action ta;

        static System.Action<bool> tc;

        void OnApplicationPause(bool pauseStatus)
        {
            if (onApplicationPause != null)
            {
                onApplicationPause(pauseStatus);
            }
        }

        void OnApplicationQuit()
        {
            if (onApplicationQuit != null)
            {
                onApplicationQuit();
            }
        }
    }
}
