/*
 * Reads a stored int, using the default when absent, and clamps it: a stored 12 with range 0 to 10
 * gives 10.
 */
using UnityEngine;
public static class PlayerPrefsHelper {
    public static int GetIntClamped(string key, int defaultValue, int min, int max) {
        return Mathf.Clamp( PlayerPrefs.GetInt( key, defaultValue ), min, max );
    }
}
