/*
 * Shows a random enabled hint, then loads the IntersceneLoader scene and then the Menu scene,
 * destroying itself once both loads have finished.
 */
using UnityEngine;
using System.Collections;
using MIVEFEN.Localization;
using MIVEFEN.Window;
using UnityEngine.SceneManagement;

public class NetworkErrorMenuLoader : MonoBehaviour
{
	public MIVEFEN.Localization.TMLocalizedLabel tipDisplay;
    
    public static void Create()
    {
        CreationHelper.Spawn<NetworkErrorMenuLoader>("Prefabs/RaceLoaders/NetworkErrorMenuLoader");
    }

	private IEnumerator Start ()
	{
        tipDisplay.Refresh("hint_" + GameData.instance.enabledHints.GetRandom());

        // Without this, the object and the coroutine running on it would be destroyed when the
        // first scene load replaces the current scene.
        DontDestroyOnLoad(gameObject);
		
		yield return null;// an extra frame, maybe not needed
		
		yield return StartCoroutine(LoadInterscene());

		yield return null;// an extra frame, maybe not needed
        yield return null;
		
        yield return StartCoroutine(LoadMenu());
		
		yield return null;// an extra frame, maybe not needed
		
		Destroy(gameObject);
		
		yield break;
	}

    IEnumerator LoadInterscene()
	{
        AsyncOperation loadOp = SceneManager.LoadSceneAsync("IntersceneLoader");

		yield return loadOp;
	}

    IEnumerator LoadMenu()
    {
        AsyncOperation loadOp = SceneManager.LoadSceneAsync("Menu");

        yield return loadOp;
    }
}
