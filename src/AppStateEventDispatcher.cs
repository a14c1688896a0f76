/*
 * Turns the engine's pause and focus callbacks into static events: WillResume fires when the app
 * stops being paused, WillRegainFocus when it gains focus. Create spawns a single instance on the
 * persistent anchor.
 */
using System;
using UnityEngine;

public class AppStateEventDispatcher : MonoBehaviour
{
    private static AppStateEventDispatcher instance;

    public static event Action WillResume;
    public static event Action WillRegainFocus;

    public static void Create()
    {
        if (!instance)
        {
            instance = CreationHelper.SpawnScriptInstance<AppStateEventDispatcher>(PersistentAnchor.Get());
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused && WillResume != null)
        {
            WillResume();
        }
    }

    private void OnApplicationFocus(bool focused)
    {
        if (focused && WillRegainFocus != null)
        {
            WillRegainFocus();
        }
    }
}
