/*
 * A singleton that is created on first access and persists across scenes, relaying the base
 * class's network state changes through the static networkStateChange event. Awake keeps the
 * object across scene loads, stores itself as the instance, runs the base initialisation and
 * subscribes the relay handler.
 */
using System;
using UnityEngine;

public class Connectivity : MIVEFEN.Connectivity.Internal.ConnectivityBase
{
    private static Connectivity instance;

    public static Connectivity Instance
    {
        get
        {
            if (instance == null)
            {
                Create();
            }

            return instance;
        }
    }

    public static event Action<bool> networkStateChange;

    public static void Create()
    {
        instance = CreationHelper.SpawnScriptInstance<Connectivity>(null);
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;
        InitInternal();
        onNetworkStateChangeEvent += NetworkStateChangeEvent;
    }

    public static bool IsInternetConnected()
    {
        // Reflects only Unity's reachability value, that is, whether a network route exists, not
        // whether a particular host can be reached.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    private void NetworkStateChangeEvent(bool isConnected)
    {
        // With no subscribers, the change is dropped.
        if (networkStateChange != null)
        {
            networkStateChange(isConnected);
        }
    }
}
