/*
 * Keeps a clock that never runs backwards, because Now returns the later of the system time and
 * the last recorded time. Each advance is stored in PlayerPrefs as ticks, and Init must run first
 * so that the stored value is loaded.
 */
using UnityEngine;
using System;

public static class DateTimeStore
{
    private const string PrefsKey = "DTS";

    #region Now
    private static DateTime lastTime;

    public static void Init()
    {
        Load();
    }

    public static DateTime Now
    {
        get
        {
            var now = DateTime.Now;

            if (now < lastTime)
            {
                now = lastTime;
            }
            else if (now > lastTime)
            {
                lastTime = now;

                Save();
            }

            return lastTime;
        }
    }
    #endregion

    #region LoadSave
    private static void Load()
    {
        string time = PlayerPrefs.GetString(PrefsKey);

        if (!string.IsNullOrEmpty(time))
        {
            lastTime = new DateTime(long.Parse(time));
        }
        else
        {
            lastTime = DateTime.Now;
        }
    }

    private static void Save()
    {
        PlayerPrefs.SetString(PrefsKey, lastTime.Ticks.ToString());
    }
    #endregion
}
