/*
 * Tests DataManager. Player statistics, challenge done marks and level state saved with SaveData
 * must come back through LoadData onto freshly built objects. A save file holding another
 * serialized type, or plain text, must be refused without changing the live values. The
 * PlayerPrefs-backed setting getters report a missing key with false, and bools are stored as the
 * ints 1 and 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class DataManagerTests : GameTest
{
    /// <summary>
    /// Each call builds a new registered list, so the loaded objects share nothing with the saved
    /// ones.
    /// </summary>
    static List<ChallengeBase> Challenges()
    {
        ChallengeManager manager = new ChallengeManager();
        manager.RegisterChallenges();
        return manager.GetChallengeList();
    }

    static List<LevelData> Levels()
    {
        // Farm_Level starts locked, so a false after loading can only come from the file.
        return new List<LevelData> { new LevelData { levelKey = "Burbs_Level" }, new LevelData { levelKey = "Farm_Level", isLevelLocked = true } };
    }

    [Fact]
    public void ProgressSavedIsLoadedBackOntoTheLiveObjects()
    {
        PlayerData player = new PlayerData();
        player.playerStatistics.distanceTravelled = 1234;
        player.playerStatistics.numberOfDestroyedSnowman = 3;
        List<ChallengeBase> challenges = Challenges();
        // Only the second challenge is marked, so the first must load as not done, which shows the
        // marks are kept per challenge.
        challenges[1].MarkAsDone();
        List<LevelData> levels = Levels();
        levels[0].SetLevelCompleteState(true);
        levels[0].UpdateBestDistancte(1234);
        levels[1].isLevelLocked = false;
        DataManager.SaveData(player, challenges, levels);

        // These objects are fresh; every value asserted below has to come from the file.
        PlayerData loadedPlayer = new PlayerData();
        List<ChallengeBase> loadedChallenges = Challenges();
        List<LevelData> loadedLevels = Levels();
        DataManager.LoadData(loadedPlayer, loadedChallenges, loadedLevels);

        Assert.Equal(1234, loadedPlayer.playerStatistics.distanceTravelled);
        Assert.Equal(3, loadedPlayer.playerStatistics.numberOfDestroyedSnowman);
        Assert.True(loadedChallenges[1].IsDone());
        Assert.False(loadedChallenges[0].IsDone());
        Assert.True(loadedLevels[0].WasLevelCompleted());
        Assert.Equal(1234, loadedLevels[0].GetBestDistance());
        Assert.False(loadedLevels[1].isLevelLocked);
    }

    [Fact]
    public void AFileOfAnotherTypeOrGarbageIsRefusedAndLeavesTheLiveValues()
    {
        PlayerData player = new PlayerData();
        player.playerStatistics.distanceTravelled = 77;
        List<LevelData> levels = Levels();

        using (FileStream f = File.Create(DataManager.GetFullPlayerDataFilename()))
        {
            // This is a valid BinaryFormatter stream of the wrong type, written where LoadData
            // reads. The 77 m and the Farm_Level lock must survive it.
            new BinaryFormatter().Serialize(f, new List<string> { "Farm_Level" });
        }
        DataManager.LoadData(player, Challenges(), levels);
        Assert.Equal(77, player.playerStatistics.distanceTravelled);
        Assert.True(levels[1].isLevelLocked);

        // Text that is not a serialized stream at all must also be refused without an exception
        // reaching the test.
        File.WriteAllText(DataManager.GetFullPlayerDataFilename(), "not a save file");
        DataManager.LoadData(player, Challenges(), levels);
        Assert.Equal(77, player.playerStatistics.distanceTravelled);
    }

    [Fact]
    public void SettingGettersReportAMissingKeyAndBoolsAreStoredAsOneAndZero()
    {
        bool flag;
        int number;
        float real;
        string text;
        Assert.False(DataManager.GetPlayerSettingBool("muteMusic", out flag));
        Assert.False(DataManager.GetPlayerSettingInt("count", out number));
        Assert.False(DataManager.GetPlayerSettingFloat("time", out real));
        Assert.False(DataManager.GetPlayerSettingString("key", out text));
        // A missing string setting still sets its out value to an empty string.
        Assert.Equal(string.Empty, text);

        DataManager.UpdatePlayerSettingBool("muteMusic", true);
        // The -1 default tells a stored 0 or 1 apart from a missing key.
        Assert.Equal(1, PlayerPrefs.GetInt("muteMusic", -1));
        Assert.True(DataManager.GetPlayerSettingBool("muteMusic", out flag) && flag);
        DataManager.UpdatePlayerSettingBool("muteMusic", false);
        Assert.Equal(0, PlayerPrefs.GetInt("muteMusic", -1));
        // An int 2 stored under a bool key reads back as present but false, so only a stored 1
        // reads as true.
        DataManager.UpdatePlayerSettingInt("muteMusic", 2);
        Assert.True(DataManager.GetPlayerSettingBool("muteMusic", out flag));
        Assert.False(flag);

        DataManager.UpdatePlayerSettingFloat("time", 2.5f);
        DataManager.UpdatePlayerSettingString("key", "Farm_Level");
        // Exact float comparison holds here because 2.5 is exactly representable.
        Assert.True(DataManager.GetPlayerSettingFloat("time", out real) && real == 2.5f);
        Assert.True(DataManager.GetPlayerSettingString("key", out text) && text == "Farm_Level");
    }
}
