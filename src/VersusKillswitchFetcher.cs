/*
 * Decides whether versus mode is enabled. DownloadKillswitch fetches a JSON flag from a URL in the
 * project parameters and gives up after timeout seconds. On any failure it falls back to the value
 * saved in PlayerPrefs, then to the project parameter, then to true. UpdateValueIfNecessary then
 * reconciles versusEnabled with the SaveManager copy, which wins when present, and writes the
 * result to PlayerPrefs. IsReady is false while the download coroutine runs.
 */
using System.Collections;
using MIVEFEN;
using MIVEFEN.LitJson;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;

public class VersusKillswitchFetcher : MonoBehaviour
{
    /// <summary>
    /// The downloaded JSON is mapped onto this shape, a single boolean versus_enabled.
    /// </summary>
    public class VersusKillswitchConfig
    {
        public bool versus_enabled;
    }

    public const string PrefsKey = "VersusKillswitch";

    private const string ParamsKey = "versus_enabled";

    private const string ParamsUrlKey = "versus_enabled_url";

    public bool versusEnabled;

    private string url;

    private bool isWorking;

    public float timeout = 3f;

    private bool versusEnabledIfEverythingFails = true;

    public bool IsReady => !isWorking;

    /// <summary>
    /// Downloading is offered only while no value has been saved to PlayerPrefs.
    /// </summary>
    public bool CanDownload()
    {
        bool? savedValue = GetSavedValue();
        return !savedValue.HasValue;
    }

    public void DownloadKillswitch()
    {
        StartCoroutine(DownloadKillswitchCoro());
    }

    private IEnumerator DownloadKillswitchCoro()
    {
        isWorking = true;
        string url = (!ParameterManager.Instance.Has(ParamsUrlKey)) ? null : ParameterManager.Instance.Get(ParamsUrlKey);
        if (string.IsNullOrEmpty(url))
        {
            KillswitchDownloadFailed("No url");
            isWorking = false;
            yield break;
        }
        WWW req = new WWW(url);
        float timeTaken = 0f;
        // Timeout is measured in accumulated frame time, so a timeout of 3 means about 3 seconds
        // of frames.
        while (!req.isDone && timeTaken < timeout)
        {
            timeTaken += Time.deltaTime;
            yield return null;
        }
        if (timeTaken > timeout && !req.isDone)
        {
            KillswitchDownloadFailed("Timed out");
        }
        else if (!string.IsNullOrEmpty(req.error))
        {
            KillswitchDownloadFailed(req.error);
        }
        else
        {
            try
            {
                // Parse errors fall back the same way as network errors, with the raw response
                // text kept in the reason.
                VersusKillswitchConfig killswitch = JsonMapper.ToObject<VersusKillswitchConfig>(req.text);
                KillswitchDownloadSucceeded(killswitch);
            }
            catch (System.Exception ex)
            {
                KillswitchDownloadFailed("Cant parse: " + ex.Message + "\n(" + req.text + ")");
            }
        }
        req.Dispose();
        isWorking = false;
    }

    private void KillswitchDownloadFailed(string reason)
    {
        // The reason text does not affect the result; the fallback order is the saved value, then
        // the project parameter, then versusEnabledIfEverythingFails.
        bool? savedValue = GetSavedValue();
        if (savedValue.HasValue)
        {
            versusEnabled = savedValue.Value;
            return;
        }
        bool? projectNumbersValue = GetProjectNumbersValue();
        if (projectNumbersValue.HasValue)
        {
            versusEnabled = projectNumbersValue.Value;
        }
        else
        {
            versusEnabled = versusEnabledIfEverythingFails;
        }
    }

    private void KillswitchDownloadSucceeded(VersusKillswitchConfig killswitch)
    {
        versusEnabled = killswitch.versus_enabled;
    }

    public void UpdateValueIfNecessary()
    {
        // A SaveManager value overrides the downloaded one; otherwise the current value is pushed
        // to SaveManager. Both branches then write PlayerPrefs, so CanDownload returns false
        // afterwards.
        bool? externalPrefsValue = GetExternalPrefsValue();
        if (externalPrefsValue.HasValue)
        {
            versusEnabled = externalPrefsValue.Value;
            SaveCurrentValue();
        }
        else
        {
            SaveExternalPrefsValue(versusEnabled);
            SaveCurrentValue();
        }
    }

    private void SaveCurrentValue()
    {
        SaveValue(versusEnabled);
    }

    private bool? GetSavedValue()
    {
        // Stored as an int: -1 or a missing key means unset, 1 means true, and any other number
        // means false.
        int savedInt = PlayerPrefs.GetInt(PrefsKey, -1);
        if (savedInt == -1)
        {
            return null;
        }
        return savedInt == 1;
    }

    private void SaveValue(bool? val)
    {
        int value = ((!val.HasValue) ? (-1) : ((!val.Value) ? 0 : 1));
        PlayerPrefs.SetInt(PrefsKey, value);
    }

    private bool? GetProjectNumbersValue()
    {
        if (ParameterManager.Instance.Has(ParamsKey))
        {
            return ParameterManager.Instance.GetBool(ParamsKey);
        }
        return null;
    }

    private bool? GetExternalPrefsValue()
    {
        // An empty or missing string means unset; "1" is true and any other text is false.
        string savedString = SaveManager.Instance.GetString(PrefsKey);
        if (!string.IsNullOrEmpty(savedString))
        {
            return savedString == "1";
        }
        return null;
    }

    private void SaveExternalPrefsValue(bool? val)
    {
        string value = ((!val.HasValue) ? string.Empty : ((!val.Value) ? "0" : "1"));
        SaveManager.Instance.SetString(PrefsKey, value);
    }

    private string GetTag()
    {
        return "[VersusKillswitchFetcher] ";
    }
}
