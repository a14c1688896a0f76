/*
 * Keeps this connectivity object alive across scene loads, initializes it on Awake and subscribes
 * to network state changes, then draws a row of four IMGUI query buttons through GUIGrid.
 */
using MIVEFEN.Connectivity.Internal;
using UnityEngine;

public class ConnectivityExample : ConnectivityBase
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        InitInternal();

        onNetworkStateChangeEvent += NetworkStateChangeEvent;
    }

    private void OnGUI()
    {
        int x = 0;
        int y = 1;

        // x++ moves each button one column right while y keeps all four in row 1.
        if (GUIGrid.Button(x++, y, "Is conn?"))
        {
        }
        if (GUIGrid.Button(x++, y, "Is conn\nWIFI?"))
        {
        }
        if (GUIGrid.Button(x++, y, "Is conn\nMobile?"))
        {
        }
        if (GUIGrid.Button(x++, y, "Is conn\nFast?"))
        {
        }
    }

    private void NetworkStateChangeEvent(bool isConnected)
    {
    }
}
