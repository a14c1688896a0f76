/*
 * Keeps one persistent AudioListener that is enabled only while no scene listener reports itself
 * enabled. Scene listeners report through ListenerStateChanged; Create builds the fallback once
 * and applies the current state.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FallbackAudioListener
{
    private static AudioListener listener;
    private static readonly List<SceneAudioListener> activeListeners = new List<SceneAudioListener>();

    public static void Create()
    {
        if (!listener)
        {
            GameObject go = new GameObject("FallbackAudioListener");
            go.transform.parent = PersistentAnchor.Get();
            listener = go.AddComponent<AudioListener>();
        }
        Refresh();
    }

    public static void ListenerStateChanged(SceneAudioListener sceneListener, bool isEnabled)
    {
        // Removing before adding keeps each scene listener in the list at most once.
        activeListeners.Remove(sceneListener);
        if (isEnabled)
        {
            activeListeners.Add(sceneListener);
        }
        Refresh();
    }

    private static void Refresh()
    {
        // Destroyed scene listeners that never reported being disabled are dropped, so they cannot
        // keep the fallback off.
        activeListeners.RemoveAll(l => !l);
        if (listener)
        {
            listener.enabled = activeListeners.Count == 0;
        }
    }
}
