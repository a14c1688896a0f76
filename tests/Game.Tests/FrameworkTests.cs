/*
 * Checks that SaveManager values are written to PlayerPrefs and read back, that a cloud save from
 * another device is reported as a conflict and can replace the local save, that daily rewards are
 * saved under short keys, and that a localized label shows its key's text.
 */
using MIVEFEN.LitJson;
using MIVEFEN.Localization;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void KeyStoreAutosavesToPrefsAndLoadsBack()
    {
        TestGame.Start();
        SaveManager.Instance.SetString("h10", "kept");
        // The 150 frames give the autosave time to run. The assert then reads the raw JSON stored
        // under the "Main" pref, not SaveManager's memory.
        EngineHost.RunFrames(150);
        Assert.Equal("kept", JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString("Main"))["h10"]);
        // A new instance is made before the read, so the value can only come from what was stored.
        SaveManager.Create();
        Assert.Equal("kept", SaveManager.Instance.GetString("h10"));
    }

    [Fact]
    public void KeyStoreTakesCloudSaveFromAnotherDevice()
    {
        TestGame.Start();
        // Each run gets its own temporary cloud directory, so files from earlier runs cannot count
        // as another device's save.
        Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", Path.Combine(Path.GetTempPath(), "game-cloud-" + Guid.NewGuid().ToString("N")));
        PlayerPrefs.SetInt("DPPermission", 1);
        try
        {
            SaveManager.Instance.SetString("h10cloud", "cloud");
            // The cloud copy is written from the forced save, so it holds "cloud".
            SaveManager.Instance.ForceSave();
            DistributedPrefs.Save();
            PlayerPrefs.DeleteKey("DPDevice"); // now another device holding its own save
            // The local save now differs from the cloud copy, which is what Init must notice.
            SaveManager.Instance.SetString("h10cloud", "local");
            SaveManager.Instance.ForceSave();
            DistributedPrefs.Init();
            Assert.True(DistributedPrefs.SaveConflictExists());
            // The pending cloud save is loaded over the local one. The new instance must then read
            // "cloud" back, not "local".
            SaveManager.Instance.ForceLoadFromString(DistributedPrefs.pendingSave);
            SaveManager.Create();
            Assert.Equal("cloud", SaveManager.Instance.GetString("h10cloud"));
        }
        finally
        {
            // Conflict, permission and directory are undone even if an assert fails, so later
            // tests start without a cloud setup.
            DistributedPrefs.ClearSaveConflict();
            PlayerPrefs.DeleteKey("DPPermission");
            Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", null);
        }
    }

    [Fact]
    public void DailyRewardsSaveUnderAliasesAndLoadBack()
    {
        TestGame.Start();
        DailyRewardsManager rewards = DailyRewardsManager.Instance;
        // A last claim two days back lets the day-0 reward be claimed.
        rewards.lastRedeemedDate = DateTime.UtcNow.AddDays(-2);
        rewards.currentDay = 0;
        rewards.ClaimCurrentReward();
        DateTime claimed = rewards.lastRedeemedDate;
        string save = SaveManager.Instance.GetString("DailyR");
        // Claiming day 0 stores day 1. The JSON uses the key "cd" instead of the field name.
        Assert.Contains("\"cd\":1", save);
        Assert.DoesNotContain("currentDay", save);
        rewards.currentDay = 0;
        // Both fields are cleared before Load, so the asserts only pass if the values come from
        // the save.
        rewards.lastRedeemedDate = default(DateTime);
        rewards.Load();
        Assert.Equal(1, rewards.currentDay);
        Assert.Equal(claimed, rewards.lastRedeemedDate);
        Assert.False(rewards.CanClaimForToday());
    }

    [Fact]
    public void LocalizedLabelShowsTextOfItsKey()
    {
        TestGame.Start();
        TMProLocalizedLabel label = new GameObject("label").AddComponent<TMProLocalizedLabel>();
        label.localizationId = "options_music_on";
        // One frame lets the label look up its key and set its text.
        EngineHost.RunFrame();
        Assert.Equal("Music: On", label.text);
    }
}
