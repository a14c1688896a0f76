using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game once per test run on a data folder of its own, as the Loader does: Global.Init, then LateInit.
public static class TestGame
{
    static bool started;

    public static void Start()
    {
        if (started)
        {
            return;
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        EngineHost.Reset();
        Global.Init();
        Global.LateInit();
        EngineHost.RunFrames(2);
        started = true;
    }
}
