/*
 * The first scene's start component: creates the game's managers, fetches the remote switches, then loads the menu and gives
 * the menu its input once the menu scene is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    private const string MenuSceneName = "Menu";

    public static Loader instance;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        Global.Init();
        Global.LateInit();
        yield return StartCoroutine(FetchKillswitches());
        yield return SceneManager.LoadSceneAsync(MenuSceneName);
        yield return null;
        MenuControl.InputSuppressedByLoader = false;
        Destroy(gameObject);
    }

    // The remote switches for versus mode and the Christmas look, fetched before the menu reads them.
    private IEnumerator FetchKillswitches()
    {
        var versus = gameObject.AddComponent<VersusKillswitchFetcher>();
        var xmas = gameObject.AddComponent<XmasKillswitchFetcher>();
        if (versus.CanDownload())
        {
            versus.DownloadKillswitch();
        }
        if (xmas.CanDownload())
        {
            xmas.DownloadKillswitch();
        }
        yield return null;
        while (!versus.IsReady || !xmas.IsReady)
        {
            yield return null;
        }
        versus.UpdateValueIfNecessary();
        VersusManager.Instance.modeEnabled = versus.versusEnabled;
        GameData.instance.xmasEnabled = xmas.xmasEnabled;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
