/*
 * Static bootstrap for game-wide systems. Init creates the core managers, loads saved player,
 * option and profile data, and sets up DOTween and third-party services. LateInit creates the
 * secondary managers. Each is guarded by its own flag, so repeated calls from later scenes do
 * nothing. ForceReload reloads saved state into the managers that already exist, and can load the
 * save manager first.
 */
using DG.Tweening;
using MIVEFEN.Rater.Standard;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Global
{
    private static bool initialized;
    private static bool lateInitialized;

    public static bool debugGUIEnabled;
        
    public static void Init()
    {
        if (!initialized)
        {
            // initialized is set only after every call returns, so an exception partway through
            // leaves it false and the next Init starts again from the top.
            AppStateEventDispatcher.Create();
            DistributedPrefs.Init();
            SaveManager.Create();
            GameData.Init();
            CarManager.Create();
            RaceManager.Create();
            PlayerData.Load();
            Options.Load();
            ProfileData.Load();
            StoreManager.Create();
            EscapeButtonHandler.Init();
            PopupManager.Init();
            
            // Tweens are not recycled by default, and safe mode is on.
            DOTween.Init(recycleAllByDefault: false, useSafeMode: true, logBehaviour: LogBehaviour.Default);
            SocialMedia.Init();
            TapjoyManager.Init();
            Connectivity.Create();
            MultiplayerController.Init();
            CarManager.Instance.ReportCarDeliveriesToAnalytics();
            initialized = true;
        }

    }

    public static void LateInit()
    {
        if (!lateInitialized)
        {
            FreeFuelTimer.Create();
            TutorialManager.Create();
            AchievementManager.Create();
            PromotionManager.Create();
            GameSessionInfo.Init();
            FallbackAudioListener.Create();
            Rater.Instance.Init() ;
            DateTimeStore.Init();
            DailyRewardsManager.Create();
            DailyTasksManager.Create();
            lateInitialized = true;
        }
    }

    /// <summary>
    /// SaveManager.Load runs before the per-manager loads when loadFromManager is true.
    /// AchievementManager, PromotionManager and TutorialManager are created in LateInit and used
    /// unguarded here, so LateInit must have run; only the daily managers are checked first.
    /// </summary>
    public static void ForceReload(bool loadFromManager = false)
    {
        if (loadFromManager)
        {
            SaveManager.Instance.Load();
        }
        AchievementManager.Instance.Load();
        CarManager.Instance.Load();
        PromotionManager.Instance.Load();
        RaceManager.Instance.Load();
        PlayerData.Load();
        ProfileData.Load();
        StoreManager.Load();
        TutorialManager.Instance.Load();
        TutorialManager.Instance.RefreshTut();
        if (DailyRewardsManager.HasInstance()) DailyRewardsManager.Instance.Load();
        if (DailyTasksManager.HasInstance()) DailyTasksManager.Instance.Load();
    }

    /// <summary>
    /// Pause events are suppressed while the active scene is named "Loader".
    /// </summary>
    public static bool PauseEventSuppressed()
    {
        return SceneManager.GetActiveScene().name == "Loader";
    }
}
