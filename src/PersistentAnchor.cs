/*
 * Lazily creates one GameObject that survives scene loads and returns its transform as a shared
 * parent.
 */
using UnityEngine;

public static class PersistentAnchor
{
    private static Transform anchor;

    public static Transform Get()
    {
        // Unity's overloaded check also treats a destroyed anchor as missing, so a new one is
        // created.
        if (!anchor)
        {
            GameObject go = new GameObject("PersistentAnchor");
            Object.DontDestroyOnLoad(go);
            anchor = go.transform;
        }
        return anchor;
    }
}
