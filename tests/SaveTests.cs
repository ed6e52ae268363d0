/*
 * Checks DataManager directly: a saved GameStats reads back unchanged, and a missing or truncated
 * file loads as null. The constructor points Application.persistentDataPath at the test folder,
 * because these tests never launch the game, which would otherwise set it.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests : GameTest
{
    public SaveTests()
    {
        Application.persistentDataPath = Harness.Folder;
    }

    [Fact]
    public void GameStatsSavedAreReadBackWhole()
    {
        DataManager _manager = new DataManager("Test_Save");
        GameStats _stats = new GameStats { AchievementList = "OneStar,DeathInc", LevelProgress = "2,1,0", CurrentNode = "Level_2", MusicVol = 2, SFXVol = 0, VersionNumber = "1.0" };

        _manager.Save(_stats);
        GameStats _loaded = _manager.Load<GameStats>();

        // Comparing the JSON forms checks every serialized field at once.
        Assert.Equal(JsonUtility.ToJson(_stats), JsonUtility.ToJson(_loaded));
        Assert.Equal("Level_2", _loaded.CurrentNode);
        Assert.Equal(0, _loaded.SFXVol);
    }

    [Fact]
    public void MissingOrCorruptSaveLoadsAsNull()
    {
        DataManager _manager = new DataManager("Test_Save");
        Assert.Null(_manager.Load<GameStats>());

        // The file name is the manager's name plus ".dat".
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Test_Save.dat"), "{\"LevelProgress\": \"2,");
        Assert.Null(_manager.Load<GameStats>());
    }
}
