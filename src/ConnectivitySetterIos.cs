/*
 * Implements IConnectivity for iOS by passing Init and each connection query straight to the
 * matching static ConnectivityIos call.
 */
using MIVEFEN.Connectivity.Internal;

public class ConnectivitySetterIos : IConnectivity
{
    public void Init()
    {
        ConnectivityIos.init();
    }

    public bool IsConnected()
    {
        return ConnectivityIos.isConnected();
    }

    public bool IsConnectedWifi()
    {
        return ConnectivityIos.isConnectedWifi();
    }

    public bool IsConnectedMobile()
    {
        return ConnectivityIos.isConnectedMobile();
    }

    public bool IsConnectedFast()
    {
        return ConnectivityIos.isConnectedFast();
    }

    /// <summary>
    /// Register and Deregister do no work here, but remain so the type satisfies IConnectivity.
    /// </summary>
    public void Register()
    { }

    public void Deregister()
    { }
}
