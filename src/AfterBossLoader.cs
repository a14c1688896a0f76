/*
 * The start component of the "AfterBossLoader" scene, which RaceControl loads after a finished boss
 * race: it goes on to the menu, which takes the race's results over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AfterBossLoader : MonoBehaviour
{
    private void Start()
    {
        SceneManager.LoadSceneAsync("Menu");
    }
}
