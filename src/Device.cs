/*
 * Static screen and device queries: the screen's long-to-short side ratio, that ratio clamped
 * between 4:3 and 16:9, internet reachability and a core-count check.
 */
using System;
using UnityEngine;

public static class Device
{
    private const float MinUIRange = 4f / 3f;
    private const float MaxUIRange = 16f / 9f;

    public static float ScreenAspectRaw
    {
        // Orientation does not matter: 1080x1920 and 1920x1080 both give about 1.78.
        get { return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height)); }
    }

    public static float UIRange
    {
        get { return Mathf.Clamp(ScreenAspectRaw, MinUIRange, MaxUIRange); }
    }

    public static bool IsConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static bool IsHardwareDecent()
    {
        return Environment.ProcessorCount >= 4;
    }
}
