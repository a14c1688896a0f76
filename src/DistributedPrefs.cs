/*
 * Keeps chosen PlayerPrefs strings in step with a JSON file in the directory named by
 * GAME_CLOUD_DIR, once the player has granted permission. SetString stores a value and remembers
 * its key; Save writes PlayerPrefs and then merges those keys, stamped with this device's id, into
 * the file. Init reads the file and either takes over another device's values or, when a local
 * "Main" exists, holds the remote one in pendingSave and raises SaveConflictEvent. Until
 * ClearSaveConflict runs, Save leaves the file alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MIVEFEN.LitJson;
using UnityEngine;

public static class DistributedPrefs
{
    private const string PermissionPrefsKey = "DPPermission";
    private const string DevicePrefsKey = "DPDevice";
    private const string CloudDirVariable = "GAME_CLOUD_DIR";
    private const string CloudFileName = "cloudprefs.json";
    private const string DeviceKey = "device";
    private const int Unasked = 0;
    private const int Granted = 1;
    private const int Denied = 2;

    /// <summary>
    /// Keys passed to SetString in this run; only these go into the file, so values set straight
    /// through PlayerPrefs, or only in earlier runs, are not written.
    /// </summary>
    private static readonly List<string> keys = new List<string>();
    private static bool saveConflict;

    public static string pendingSave;
    public static event Action SaveConflictEvent;

    private static string CloudPath
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable(CloudDirVariable);
            return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, CloudFileName);
        }
    }

    private static string DeviceId
    {
        get
        {
            // Made on first use and kept in PlayerPrefs so it stays fixed across runs; Init
            // compares it with the file's "device" entry to skip files this device wrote.
            string id = PlayerPrefs.GetString(DevicePrefsKey, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(DevicePrefsKey, id);
            }
            return id;
        }
    }

    public static bool Allowed
    {
        get { return CloudPath != null && PlayerPrefs.GetInt(PermissionPrefsKey, Unasked) == Granted; }
    }

    public static void Init()
    {
        ClearSaveConflict();
        if (!Allowed)
        {
            return;
        }
        Dictionary<string, string> cloud = ReadCloud();
        string remote, writer;
        // Nothing to do when there is no file, when this device wrote it last, or when it holds no
        // non-empty "Main".
        if (cloud == null || (cloud.TryGetValue(DeviceKey, out writer) && writer == DeviceId) ||
            !cloud.TryGetValue("Main", out remote) || string.IsNullOrEmpty(remote))
        {
            return;
        }
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("Main", string.Empty)))
        {
            // No local "Main": every remote entry except the device stamp is taken over through
            // SetString, so the keys are tracked for the next Save.
            foreach (KeyValuePair<string, string> pair in cloud)
            {
                if (pair.Key != DeviceKey)
                {
                    SetString(pair.Key, pair.Value);
                }
            }
            return;
        }
        // Both sides have a "Main": nothing local is overwritten; the remote text waits in
        // pendingSave.
        pendingSave = remote;
        saveConflict = true;
        if (SaveConflictEvent != null)
        {
            SaveConflictEvent();
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        if (!keys.Contains(key))
        {
            keys.Add(key);
        }
    }

    public static void Save()
    {
        PlayerPrefs.Save();
        // PlayerPrefs is saved in every case; the file is skipped while a conflict stands, so a
        // local save cannot replace the other device's data first.
        if (!Allowed || saveConflict)
        {
            return;
        }
        // Merges into what the file already holds, so entries this run never set are kept.
        Dictionary<string, string> cloud = ReadCloud() ?? new Dictionary<string, string>();
        foreach (string key in keys)
        {
            cloud[key] = PlayerPrefs.GetString(key, string.Empty);
        }
        cloud[DeviceKey] = DeviceId;
        Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
        File.WriteAllText(CloudPath, JsonMapper.ToJson(cloud));
    }

    public static bool CanAsk()
    {
        return CloudPath != null && PlayerPrefs.GetInt(PermissionPrefsKey, Unasked) == Unasked;
    }

    public static void AskForPermission(Action callback)
    {
        Popup popup = PopupManager.GetCleanPopup();
        popup.SetLabel("cloud_save_label");
        popup.SetBody("cloud_save_ask");
        // Either answer is stored and PlayerPrefs saved at once, so CanAsk turns false afterwards.
        popup.SetButtons(
            new PopupButtonParams(PopupButton.Variant.Grey, () => SetPermission(Denied, callback), true, "popup_no"),
            new PopupButtonParams(PopupButton.Variant.Orange, () => SetPermission(Granted, callback), true, "popup_yes"));
    }

    private static void SetPermission(int permission, Action callback)
    {
        PlayerPrefs.SetInt(PermissionPrefsKey, permission);
        PlayerPrefs.Save();
        if (callback != null)
        {
            callback();
        }
    }

    public static bool SaveConflictExists()
    {
        return saveConflict;
    }

    public static void ClearSaveConflict()
    {
        saveConflict = false;
        pendingSave = null;
    }

    private static Dictionary<string, string> ReadCloud()
    {
        string path = CloudPath;
        if (path == null || !File.Exists(path))
        {
            return null;
        }
        return JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(path));
    }
}
