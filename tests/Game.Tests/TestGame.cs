using MIVEFEN.Localization;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("ByNameOrderer", "Game.Tests")]
[assembly: Xunit.TestCaseOrderer("ByNameOrderer", "Game.Tests")]

// One fixed order for the tests, which share one started game.
public class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
    }

    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase
    {
        return cases.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
    }
}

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
        // The popup buttons' prefabs are art: a button with its label, kept under an inactive holder.
        GameObject art = new GameObject("PopupButtons");
        art.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(art);
        foreach (string variant in new[] { "Grey", "Green", "Orange" })
        {
            GameObject button = new GameObject("PopupButton" + variant), label = new GameObject("Label");
            button.transform.parent = art.transform;
            label.transform.parent = button.transform;
            button.AddComponent<PopupButton>().label = label.AddComponent<TMProLocalizedLabel>();
            Resources.Register("Prefabs/Popups/Buttons/PopupButton" + variant, button);
        }
        Global.Init();
        Global.LateInit();
        EngineHost.RunFrames(2);
        started = true;
    }
}
