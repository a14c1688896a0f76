/*
 * Spawns a loader object chosen by the current race's variant and keeps it alive across scene
 * changes while it runs a two-step load: first the scene named by intersceneName, then a map scene
 * chosen from the race's tier. When sceneLoaded reports the intermediate scene as active, it
 * releases menu sprites and unused assets, runs garbage collection and starts the asynchronous map
 * load. Update is a fallback that starts the map load if the intermediate scene stays active more
 * than 10 seconds. GameLoaded marks the load as finished, and Hide destroys the loader and raises
 * LoaderHidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class RaceLoader : MonoBehaviour
{
    /// <summary>
    /// Overwritten by every LoadMap call, so it points at the most recently spawned loader.
    /// </summary>
    public static RaceLoader instance;
    /// <summary>
    /// Resources paths, one per loader kind; LoadMap picks one from the race variant.
    /// </summary>
    private const string NormalPrefabPath = "Prefabs/RaceLoaders/RaceLoader";
    private const string BossPrefabPath = "Prefabs/RaceLoaders/BossRaceLoader";
    private const string VersusPrefabPath = "Prefabs/RaceLoaders/VersusRaceLoader";

    public SpriteRenderer background;

    /// <summary>
    /// Set only by GameLoaded; nothing in this class clears it again.
    /// </summary>
    public bool isLoaded;
    /// <summary>
    /// Seconds the intermediate scene has been active, added up in Update and never reset here; it
    /// feeds the 10 second fallback.
    /// </summary>
    private float timeOnInterscene;
    private float timeNotOnInterscene;
    private string lastScene;
    private string intersceneName = "IntersceneLoader";

    /// <summary>
    /// Set by ContinueLoad and checked by the Update fallback, so the fallback cannot start the map
    /// load once it has already begun.
    /// </summary>
    private bool startedLoading = false;
    private Sequence seq;

    /// <summary>
    /// Raised by Hide after the object has been queued for destruction and the looping sequence has
    /// been killed.
    /// </summary>
    public static event System.Action LoaderHidden;

    /// <summary>
    /// The sequence holds only an interval, and its completion calls the parameterless overload, so
    /// the spawn happens once delay seconds of tween time have passed.
    /// </summary>
    public static void LoadMap(float delay)
    {
        DOTween.Sequence().AppendInterval(delay).OnComplete(LoadMap);
    }
    /// <summary>
    /// Boss and Versus races get their own subclasses from their own prefabs, and every other
    /// variant uses the base loader.
    /// </summary>
    public static void LoadMap()
    {
        if (Race.current.RaceVariant == RaceVariant.Boss)
        {
            instance = CreationHelper.Spawn<BossRaceLoader>(BossPrefabPath);
        }
        else if (Race.current.RaceVariant == RaceVariant.Versus)
        {
            instance = CreationHelper.Spawn<VersusRaceLoader>(VersusPrefabPath);
        }
        else
        {
            instance = CreationHelper.Spawn<RaceLoader>(NormalPrefabPath);
        }
        // Runs right after the spawn, before the new loader's Start, which Unity calls on a later
        // frame.
        instance.transform.SetLocalPositionY(2000);
    }

    private DebugLoaderWatchdog watchdog;

    public virtual void Setup()
    {

    }

    /// <summary>
    /// Subscribing in Awake means the handler is in place before LoadCoro's scene load can report
    /// back; OnDestroy removes it.
    /// </summary>
    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// The order matters: the watchdog and the Setup hook come first, then the object is kept
    /// across loads before LoadCoro replaces the current scene. The 3 second looping sequence uses
    /// SetUpdate(true), so it ignores the time scale, and Hide kills it.
    /// </summary>
    private void Start()
    {
        watchdog = CreationHelper.SpawnScriptInstance<DebugLoaderWatchdog>(null);
        watchdog.name = "WD" + Time.time;
        Setup();

        // Without this, the single-mode LoadScene in LoadCoro would destroy the loader together
        // with the scene it was spawned in.
        DontDestroyOnLoad(gameObject);

        // Low background priority lets asynchronous scene loading take less time per frame, which
        // keeps the frame rate smoother during LoadSceneAsync.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        StartCoroutine(LoadCoro());
        seq = DOTween.Sequence().AppendInterval(3).OnStepComplete(() =>
        {
        }).SetLoops(-1).SetUpdate(true);
    }
    private void Update()
    {
        // The active scene name is checked every frame, whatever scene triggered the last load.
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == intersceneName)
        {
            timeOnInterscene += Time.deltaTime;
            // Fallback for when OnSceneLoaded has not started the map load: after more than 10
            // seconds on the intermediate scene, the load is forced.
            if (timeOnInterscene > 10 && !startedLoading)
            {
                ContinueLoad();
            }
            timeNotOnInterscene = 0;
        }
        else
        {
            // Entering a different non-intermediate scene restarts timeNotOnInterscene from zero.
            if (sceneName != lastScene)
            {
                lastScene = sceneName;
                timeNotOnInterscene = 0;
            }
            timeNotOnInterscene += Time.deltaTime;
            if (timeNotOnInterscene > 5)
            {
            }
        }
    }
    private void OnSceneLoaded(Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Reads the active scene rather than the scene argument, so additive loads of other scenes
        // do not trigger the cleanup.
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == intersceneName)
        {
            // Cleanup happens while the intermediate scene is active, between the menu and the
            // map, and only after it is done does the map load start.
            MenuSprites.CleanUp();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            ContinueLoad();
        }

    }

    /// <summary>
    /// Waits one frame after Start, then loads the intermediate scene in single mode, replacing the
    /// current scenes; only this DontDestroyOnLoad object survives.
    /// </summary>
    private System.Collections.IEnumerator LoadCoro()
    {
        yield return null;

        SceneManager.LoadScene(intersceneName);
    }

    private void ContinueLoadAfterDelay()
    {
        ContinueLoad();
    }

    /// <summary>
    /// Uses the map tier override when one is set, else the race tier. Example: no override and
    /// Tier 3 gives Game_Highway, while override 6 gives Game_Carrier. Any value outside 1 to 6
    /// keeps the initial name.
    /// </summary>
    private void ContinueLoad()
    {
        startedLoading = true;
        System.Nullable<int> overrideID = Race.current.raceData.mapTierOverride;
        int namez = overrideID.HasValue ? overrideID.Value : Race.current.raceData.Tier;
        string name = "Factory_Game";
        switch (namez)
        {
            case 1:
                name = "Game_Factory";
                break;
            case 2:
                name = "Game_Ghetto";
                break;
            case 3:
                name = "Game_Highway";
                break;
            case 4:
                name = "Game_ChinaTown";
                break;
            case 5:
                name = "Game_Vegas";
                break;
            case 6:
                name = "Game_Carrier";
                break;
        }
        // Single-mode async load, so the intermediate scene is unloaded once the map activates.
        SceneManager.LoadSceneAsync(name);
    }

    /// <summary>
    /// Only raises the flag; subclasses can override it to add their own handling when the game
    /// reports that the map is ready.
    /// </summary>
    public virtual void GameLoaded()
    {
        isLoaded = true;
    }


    /// <summary>
    /// Passes GameLoaded and the delay to the Reinvoke extension instead of calling it at once.
    /// </summary>
    public virtual void GameLoadedAfterDelay(float delay)
    {
        this.Reinvoke(GameLoaded, delay);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the sequence kill and the event still run
    /// afterwards; OnDestroy then stops the watchdog and unsubscribes.
    /// </summary>
    public virtual void Hide()
    {
        Destroy(gameObject);
        seq.Kill(false);
        if (LoaderHidden != null)
        { LoaderHidden(); }
    }

    /// <summary>
    /// Runs on every destruction path, not only through Hide, so the static sceneLoaded
    /// subscription is always removed.
    /// </summary>
    private void OnDestroy()
    {
        if (watchdog)
        {
            watchdog.Kill();
        }
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void HideAction()
    {
        Hide();
    }

    private string GetTag()
    {
        return "[RaceLoader] ";
    }
}
