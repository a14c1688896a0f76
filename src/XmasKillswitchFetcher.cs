/*
 * Decides whether Christmas content is on by downloading a small JSON flag, with fallbacks in
 * layers. DownloadKillswitch starts a coroutine that reads the URL from ParameterManager, waits up
 * to timeout seconds and parses the reply into XmasKillswitchConfig. On success it sets
 * xmasEnabled and saves it to PlayerPrefs. On any failure it takes the saved value, then the
 * ParameterManager flag, then xmasEnabledIfEverythingFails, which defaults to false. IsReady is
 * false while the coroutine runs, so callers wait for it before reading xmasEnabled.
 */
using System;
using System.Collections;
using MIVEFEN.LitJson;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;

public class XmasKillswitchFetcher : MonoBehaviour
{
    public class XmasKillswitchConfig
    {
        public bool xmas_enabled;
    }

    private const string PrefsKey = "XmasKillswitch";

    private const string ParamsKey = "xmas_enabled";

    private const string ParamsUrlKey = "xmas_enabled_url";

    private bool xmasEnabledIfEverythingFails;

    public bool xmasEnabled;

    private string url;

    private bool isWorking;

    public float timeout = 3f;

    public bool IsReady
    {
        get { return !isWorking; }
    }

    public bool CanDownload()
    {
        return true;
    }

    public void DownloadKillswitch()
    {
        StartCoroutine(DownloadKillswitchCoro());
    }

    private IEnumerator DownloadKillswitchCoro()
    {
        isWorking = true;
        string url = (!(ParameterManager.Instance.Has(ParamsUrlKey))) 
            ? null 
            : (ParameterManager.Instance.Get(ParamsUrlKey));
        if (string.IsNullOrEmpty(url))
        {
            KillswitchDownloadFailed("No url");
        }
        else
        {
            WWW req = new WWW(url);
            float timeTaken = 0f;

            // Time is summed from Time.deltaTime each frame, so the timeout follows game time, not
            // wall-clock time.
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
                    // Malformed JSON or a mapping error throws into the catch below and takes the
                    // fallback path.
                    XmasKillswitchConfig val = JsonMapper.ToObject<XmasKillswitchConfig>(req.text);
                    KillswitchDownloadSucceeded(val);
                }
                catch (Exception ex)
                {
                    KillswitchDownloadFailed("Cant parse: " + ex.Message + "\n(" + req.text + ")");
                }
            }

            req.Dispose();
        }

        isWorking = false;
        yield break;
    }


    private void KillswitchDownloadFailed(string reason)
    {
        // A value saved by an earlier successful download outranks the ParameterManager flag.
        bool? savedValue = GetSavedValue();
        if (savedValue.HasValue)
        {
            xmasEnabled = savedValue.Value;
        }
        else
        {
            bool? projectNumbersValue = GetProjectNumbersValue();
            if (projectNumbersValue.HasValue)
            {
                xmasEnabled = projectNumbersValue.Value;
            }
            else
            {
                xmasEnabled = xmasEnabledIfEverythingFails;
            }
        }
    }

    private void KillswitchDownloadSucceeded(XmasKillswitchConfig killswitch)
    {
        xmasEnabled = killswitch.xmas_enabled;
        SaveCurrentValue();
    }

    private void SaveCurrentValue()
    {
        SaveValue(xmasEnabled);
    }

    private bool? GetSavedValue()
    {
        // Stored as -1 for absent, 0 for false and 1 for true; any other stored number reads as
        // false.
        int storedValue = PlayerPrefs.GetInt(PrefsKey, -1);
        if (storedValue == -1)
        {
            return default(bool?);
        }

        return storedValue == 1;
    }

    private void SaveValue(bool? val)
    {
        int storedValue = (val.HasValue) 
            ? ((!val.Value) ? 0 : 1) 
            : -1;
        PlayerPrefs.SetInt(PrefsKey, storedValue);
    }

    private bool? GetProjectNumbersValue()
    {
        if (ParameterManager.Instance.Has(ParamsKey))
        {
            return ParameterManager.Instance.GetBool(ParamsKey);
        }

        return default(bool?);
    }

    private string GetTag()
    {
        return "[XmasKillswitchFetcher] ";
    }
}
