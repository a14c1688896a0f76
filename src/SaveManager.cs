/*
 * Keeps string key/value pairs in memory and writes them as one JSON object to DistributedPrefs
 * under "Main", batching writes through a countdown. The first access to Instance creates the
 * component under PersistentAnchor and loads it at once. SetString starts the countdown and
 * enables the component. Update then runs the countdown down and saves. Pause, focus loss and quit
 * flush a pending countdown early.
 */
using System.Collections.Generic;
using MIVEFEN.LitJson;
using UnityEngine;
public class SaveManager : MonoBehaviour
{
	private const string PrefsKey = "Main";
	private const string SaveVersion = "1";
	private static SaveManager instance;
	private Dictionary<string, string> save;
	private float timeUntilSave;
	private float saveTime;
	private bool hasChanges;
	public static bool isForcedDelayedSave;
	public bool SuppressSaves { get; set; }
	public static SaveManager Instance
	{
		get
		{
			if ((Object)instance == (Object)null)
			{
				Create();
			}
			return instance;
		}
	}
	public SaveManager()
	{
		save = new Dictionary<string, string>();
		// -1 means no save is pending; a positive value is the seconds left before Update saves.
		timeUntilSave = -1f;
		saveTime = 2f;
	}
	public static void Create()
	{
		instance = CreationHelper.SpawnScriptInstance<SaveManager>(PersistentAnchor.Get());
		instance.Init();
	}
	private void Init()
	{
		// Stays disabled, so Update does not tick until SetString starts a countdown.
		base.enabled = false;
		Load();
	}
	public void SetString(string key, string data)
	{
		if (save.ContainsKey(key))
		{
			save[key] = data;
		}
		else
		{
			save.Add(key, data);
		}
		hasChanges = true;
		// A running countdown is not restarted, so a burst of writes is saved once, at most
		// saveTime (2 s) after the first of them.
		if (!IsSaving())
		{
			timeUntilSave = saveTime;
			base.enabled = true;
		}
	}
	public string GetString(string key)
	{
		if (save.ContainsKey(key))
		{
			return save[key];
		}
		return null;
	}
	private void Save(bool force = false)
	{
		if (hasChanges || force)
		{
			if (save.ContainsKey("version"))
			{
				save["version"] = "1";
			}
			else
			{
				save.Add("version", "1");
			}
			string value = JsonMapper.ToJson(save);
			DistributedPrefs.SetString("Main", value);
			timeUntilSave = -1f;
			base.enabled = false;
			PlayerPrefs.Save();
			SavePrefsDebugFiles();
		}
	}
	private void Update()
	{
		// While SuppressSaves is set the countdown is frozen rather than cancelled, and it resumes
		// once the flag clears.
		if (SuppressSaves)
		{
			return;
		}
		if (timeUntilSave > 0f)
		{
			timeUntilSave -= Time.deltaTime;
			if (timeUntilSave <= 0f)
			{
				Save();
			}
		}
	}
	private bool IsSaving()
	{
		return timeUntilSave > 0f;
	}
	public void ForceDelayedSave()
	{
		isForcedDelayedSave = true;
		Invoke("ForceSave", 0f);
	}
	public void ForceSave()
	{
		Save(force: true);
	}
	public void Load()
	{
		string text = DistributedPrefs.GetString("Main", string.Empty);
		// Replaces the whole dictionary; missing or empty stored text keeps the current one.
		if (!string.IsNullOrEmpty(text))
		{
			save = JsonMapper.ToObject<Dictionary<string, string>>(text);
		}
	}
	public void ForceLoadFromString(string forcedLoad)
	{
		if (!string.IsNullOrEmpty(forcedLoad))
		{
			save = JsonMapper.ToObject<Dictionary<string, string>>(forcedLoad);
			ForceSave();
		}
	}
	private void OnApplicationPause(bool paused)
	{
		if (!Global.PauseEventSuppressed() && paused)
		{
			if (IsSaving())
			{
				Save();
			}
			DistributedPrefs.Save();
		}
	}
	private void OnApplicationFocus(bool focused)
	{
		if (!focused && IsSaving())
		{
			Save();
		}
	}
	private void OnApplicationQuit()
	{
		if (IsSaving())
		{
			Save();
		}
		DistributedPrefs.Save();
	}
	private void SavePrefsDebugFiles()
	{
	}
	private static string GetTag()
	{
		return "[SaveManager] ";
	}
}
