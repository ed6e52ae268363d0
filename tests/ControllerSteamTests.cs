/*
 * Drives the game through Harness key presses and checks the rendered screen, the local save and
 * the Steam cloud copy. One class follows controller buttons as they switch the active input and
 * the on-screen prompts. The other launches with Steam and checks that the cloud file is
 * encrypted, that it restores a deleted local save, and that achievements mirror the Steam
 * client's state. Each Press runs the engine 0.3 seconds per key, so the elapsed times below are
 * counted in those steps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;
using static UnityEngine.KeyCode;

public class ControllerTests : GameTest
{
    [Fact]
    public void ControllerButtonsDriveTheGameAndTurnThePromptsUntilAKeyIsPressed()
    {
        ToMenu();
        int _switches = 0;
        // Counts input switches from here on; the first controller button is expected to raise
        // exactly one.
        GameEvents.Init.onControllerSwitch += _ => _switches++;
        // JoystickButton11 moves the pip one row down from Play, as S does in the menu tests.
        Assert.Contains("[Pip] Music: Low", Press(JoystickButton11));
        Assert.Equal(InputControl.ActiveControlState.Controller, InputControl.ActiveControl);

        // Button 10 goes back up to Play and button 0 confirms into the level select map; on the
        // tutorial node, button 0 then opens its pages with the controller prompt.
        Press(JoystickButton10, JoystickButton0);
        Assert.Contains("[TutorialPage1] [Controller]", Press(JoystickButton0));
        Assert.Contains("[TutorialPage2]", Press(JoystickButton13));
        Assert.Contains("[TutorialPage1]", Press(JoystickButton12));
        Assert.DoesNotContain("TutorialPage", Press(JoystickButton1));

        // Button 13 steps right to the first level and button 0 starts it, so button 10 drives the
        // bus upward and a map row shows the up-facing bus.
        Press(JoystickButton13, JoystickButton0);
        Assert.Contains("#^", Press(JoystickButton10));
        // Still one switch, because every press since the first was a controller button.
        Assert.Equal(1, _switches);

        // Escape is a keyboard key, so leaving the level also switches control back and raises the
        // second event.
        Assert.Contains("1: First Fare", Press(Escape));
        Assert.Equal(InputControl.ActiveControlState.Keyboard, InputControl.ActiveControl);
        Assert.Equal(2, _switches);
        Assert.Contains("[TutorialPage1] [Keyboard]", Press(A, Space));
    }
}

public class SteamTests : GameTest
{
    /// <summary>
    /// Reads the raw cloud file, decrypts it and parses it as GameStats; this throws if the file is
    /// absent.
    /// </summary>
    static GameStats Cloud() => JsonUtility.FromJson<GameStats>(SteamIntegration.Decrypt(File.ReadAllText(CloudPath)));

    /// <summary>
    /// ToDictionary would throw on a repeated achievement id.
    /// </summary>
    static Dictionary<string, bool> SteamAchievements() =>
        Facepunch.Steamworks.Client.Instance.Achievements.All.ToDictionary(_a => _a.Id, _a => _a.State);

    [Fact]
    public void TheSteamBuildConnectsCreatesTheCloudFileAndWritesSavesEncryptedAfterFiveSeconds()
    {
        Assert.Contains("v1.0\nSteam Connected", ToMenu(true));
        // The field name is missing from the raw text but present after decryption, which shows
        // the file is stored encrypted.
        Assert.DoesNotContain("MusicVol", File.ReadAllText(CloudPath));
        Assert.Equal(1, Cloud().MusicVol);

        Press(S, Space);
        // The local save takes On (2) at once, while the cloud still holds Low (1).
        Assert.Equal(2, Save().MusicVol);
        Assert.Equal(1, Cloud().MusicVol);
        Engine.Run(1.5f);
        Press(Space);
        // At this second Space about 6.0 seconds have run since launch (3.6 + 0.6 + 1.5 + 0.3),
        // past five, and the cloud now holds Off (0).
        Assert.Equal(0, Cloud().MusicVol);
    }

    [Fact]
    public void WithTheLocalSaveDeletedTheNextLaunchTakesItsProgressSettingsAndAchievementsFromTheCloud()
    {
        ToMenu(true);
        Engine.Run(2f);
        // Sets music to On, opens the map and walks to Death HQ, whose page unlocks DeathInc.
        Press(S, Space, W, Space, D, W, D, D, S, Space);
        GameControl.Init.SetLevelProgress(2, 1);
        File.Delete(SavePath);

        Assert.Contains("Music: On", ToMenu(true));
        // [..5] keeps the first three entries; SetLevelProgress(2, 1) put 1 at index 2.
        Assert.Equal("0,0,1", Save().LevelProgress[..5]);
        Assert.Equal("DeathInc", Save().AchievementList);
    }

    [Fact]
    public void AchievementsGoToSteamAndClearingResetsThemThereAndInTheSave()
    {
        ToMenu(true);
        Press(Space, D, W, D, D, S, Space);
        Assert.True(SteamAchievements()["ACH_DeathInc"]);

        Achievements.Init.ClearAchievementProgress();
        Assert.False(SteamAchievements()["ACH_DeathInc"]);
        Assert.Equal("", Save().AchievementList);
    }

    [Fact]
    public void AchievementsSetOnSteamAreUnlockedAgainInAFreshLocalSave()
    {
        ToMenu(true);
        Press(Space, D, W, D, D, S, Space);
        File.Delete(SavePath);
        File.Delete(CloudPath);

        ToMenu(true);
        // Neither file survives, so the relaunched save can only take DeathInc from Steam's
        // achievement state.
        Assert.Equal("DeathInc", Save().AchievementList);
    }

    [Fact]
    public void ACloudFileThatCannotBeReadIsWipedAndTheLocalStatsAreKept()
    {
        WriteSave(Progress(1, 0));
        Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
        File.WriteAllText(CloudPath, "not a cloud save");

        Assert.Contains("Steam Connected", ToMenu(true));
        Assert.False(File.Exists(CloudPath));
        Assert.Equal(Progress(1, 0), Save().LevelProgress);
    }
}
