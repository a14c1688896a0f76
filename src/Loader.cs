/*
 * The first scene's start component: creates the game's managers, then loads the menu and gives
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
        yield return null;
        yield return SceneManager.LoadSceneAsync(MenuSceneName);
        yield return null;
        MenuControl.InputSuppressedByLoader = false;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
