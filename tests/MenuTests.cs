/*
 * Covers the splash and save creation at launch, then the main menu rows, the level select map and
 * its tutorial and Death HQ pages, and achievements unlocked from stored progress. Every test
 * starts from a fresh folder, uses Harness to launch and press keys, and reads the rendered screen
 * text and the save file written to that folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Harness;

public class LaunchTests : GameTest
{
    [Fact]
    public void TheLogoStepsThroughItsFramesTheSaveIsCreatedAndTheMenuOpensAfterThreeSeconds()
    {
        string _screen = Launch();
        // After one frame the first logo frame shows, the save is reported empty and a new file
        // already exists on disk.
        Assert.Contains("[LogoSprite1] Save data empty, starting new file.\nLOCAL- Loading save", _screen);
        Assert.Contains("v1.0", _screen);
        Assert.True(File.Exists(SavePath));

        // The logo frames appear at 0.5, 1.0 and 1.6 seconds, and the menu does not show until
        // later; by 3.6 seconds, the wait ToMenu also uses, it is open.
        Engine.Run(0.5f);
        Assert.Contains("[LogoSprite2]", Show());
        Engine.Run(0.5f);
        Assert.Contains("[LogoSprite3]", Show());
        Engine.Run(0.6f);
        Assert.Contains("[LogoSprite4]", Show());
        Assert.DoesNotContain("[Pip]", Show());
        Engine.Run(2f);
        Assert.Contains("[Pip] Play", Show());
        Assert.Contains("(music) MenuMusic", Show());
        // A new save holds fifty zero entries.
        Assert.Equal(Progress(0, 0), Save().LevelProgress);
    }

    [Fact]
    public void ACorruptSaveIsReplacedAndAKeyOpensTheMenuOnlyOnceLoadingIsDone()
    {
        // A truncated JSON object is treated as empty, and a new file is written with an empty
        // achievement list.
        File.WriteAllText(SavePath, "{\"LevelProgress\":");
        Assert.Contains("Save data empty, starting new file.", Launch());
        Assert.Equal("", Save().AchievementList);

        // A key at 0.3 seconds does nothing, and a second key at 0.6 seconds opens the menu,
        // because loading has finished by then.
        Press(KeyCode.Space);
        Assert.DoesNotContain("[Pip]", Show());
        Assert.Contains("[Pip] Play", Press(KeyCode.Space));
    }

    [Fact]
    public void ASaveWithThirtyToFortyNineEntriesIsPaddedToFiftyAndSavedAgain()
    {
        // Thirty-five complete entries; index 34 is the last original entry and index 35 is the
        // first padding zero.
        WriteSave(Progress(0, 35, 35));
        Launch();
        Engine.Run(0.5f);

        string[] _progress = Save().LevelProgress.Split(',');
        Assert.Equal(50, _progress.Length);
        Assert.Equal("1", _progress[34]);
        Assert.Equal("0", _progress[35]);
    }
}

public class MainMenuTests : GameTest
{
    [Fact]
    public void UpAndDownMoveThePipAndStopAtTheEnds()
    {
        ToMenu();
        // Up on the first row stays on Play.
        Assert.Contains("[Pip] Play", Press(KeyCode.UpArrow));
        Assert.Contains("[Pip] Music: Low", Press(KeyCode.S));
        // From Music, five S reach Quit, the last row; the sixth S and the Down arrow leave the
        // pip there.
        Assert.Contains("[Pip] Quit", Press(KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.DownArrow));
    }

    [Fact]
    public void MusicAndSfxCycleOffLowOnAndTheNextLaunchKeepsThem()
    {
        ToMenu();
        Press(KeyCode.S);
        // Music goes from Low to On, then to Off, and at Off the music tag leaves the screen.
        Assert.Contains("Music: On", Press(KeyCode.Space));
        string _screen = Press(KeyCode.Space);
        Assert.Contains("Music: Off", _screen);
        Assert.DoesNotContain("(music)", _screen);
        Press(KeyCode.S);
        Assert.Contains("SFX: On", Press(KeyCode.Space));

        // Relaunching in the same folder reads both volumes back from the save.
        _screen = ToMenu();
        Assert.Contains("Music: Off", _screen);
        Assert.Contains("SFX: On", _screen);
    }

    [Fact]
    public void WindowedSwitchesTheModeAndTheLabelNamesTheOther()
    {
        ToMenu();
        Assert.Contains("Windowed", Show());
        // Three S reach the display row, whose label names the mode it would switch to.
        Press(KeyCode.S, KeyCode.S, KeyCode.S);
        Assert.Contains("[Pip] Full Screen", Press(KeyCode.Space));
        Assert.False(Screen.fullScreen);
        Assert.True(Cursor.visible);
        // The window is 80% of a 1920 by 1080 monitor: 1536 by 864.
        Assert.Equal((1536, 864), (Screen.width, Screen.height));

        Assert.Contains("[Pip] Windowed", Press(KeyCode.Space));
        Assert.True(Screen.fullScreen);

        // A monitor wider than 16:9 takes its height as the measure.
        Screen.currentResolution = new Resolution { width = 2560, height = 1080 };
        Press(KeyCode.Space);
        Assert.Equal((1536, 864), (Screen.width, Screen.height));
    }

    [Fact]
    public void DiscordPrintsItsAddress()
    {
        ToMenu();
        // Console output is captured for the Discord row, four S down, and restored in finally so
        // a failed press cannot leave it redirected.
        StringWriter _out = new StringWriter();
        TextWriter _console = Console.Out;
        Console.SetOut(_out);
        try { Press(KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.Space); }
        finally { Console.SetOut(_console); }
        Assert.Contains("Opening https://discord.gg/", _out.ToString());
    }

    [Fact]
    public void CreditsShowTheNamesScrollingAndEscapeReturns()
    {
        ToMenu();
        // Five S reach Credits; the credits replace the menu.
        string _screen = Press(KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.Space);
        Assert.Contains("Avery Example\nBlake Sample", _screen);
        Assert.DoesNotContain("[Pip]", _screen);
        RectTransform _names = (RectTransform)GameObject.Find("NameList").transform;
        float _y = _names.anchoredPosition.y;
        Engine.Run(0.5f);
        // A rising anchored y over half a second shows that the name list scrolls.
        Assert.True(_names.anchoredPosition.y > _y);

        _screen = Press(KeyCode.Escape);
        // Escape returns with the pip still on Credits and the names gone.
        Assert.Contains("[Pip] Credits", _screen);
        Assert.DoesNotContain("Avery Example", _screen);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        ToMenu();
        // Five S stop on Credits; only the sixth S reaches Quit.
        Press(KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.S);
        Assert.False(Engine.QuitRequested);
        Press(KeyCode.S, KeyCode.Space);
        Assert.True(Engine.QuitRequested);
    }
}

public class LevelSelectTests : GameTest
{
    [Fact]
    public void TheArrowsFollowTheLinksAndCrossTheMapPages()
    {
        ToMenu();
        // Space opens map page 1 with the cursor on the tutorial node.
        Assert.Contains("[MapPage1] [BusCursor] Tutorial", Press(KeyCode.Space));
        // Left from the tutorial node has no link, so the cursor stays.
        Assert.Contains("] Tutorial\n", Press(KeyCode.LeftArrow));
        Assert.Contains("1: First Fare", Press(KeyCode.RightArrow));
        Assert.Contains("Tutorial: Ghosts and Gas", Press(KeyCode.W));
        Assert.Contains("2: Rush Hour", Press(KeyCode.D));
        // Right from level 2 crosses to map page 2, and page 1 is no longer shown.
        string _screen = Press(KeyCode.D);
        Assert.Contains("[MapPage2] [BusCursor] 3: Running on Fumes", _screen);
        Assert.DoesNotContain("MapPage1", _screen);
        Assert.Contains("Death HQ", Press(KeyCode.DownArrow));
        // Up returns to level 3, and A goes back across to level 2 on page 1.
        Assert.Contains("[MapPage1] [BusCursor] 2: Rush Hour", Press(KeyCode.UpArrow, KeyCode.A));
    }

    [Fact]
    public void TheFramesFollowTheProgressAndEscapeReturnsToTheMainMenu()
    {
        // Level 1 complete (1), level 2 gold (2), and the other 48 entries zero.
        WriteSave("1,2," + Progress(0, 0, 48));
        ToMenu();
        Press(KeyCode.Space);
        Assert.Contains("[CompleteFrame] 1: First Fare", Press(KeyCode.D));
        string _screen = Press(KeyCode.W, KeyCode.D);
        Assert.Contains("[GoldFrame] 2: Rush Hour", _screen);
        Assert.DoesNotContain("CompleteFrame", _screen);
        // Level 3 has no progress, so it shows no frame.
        Assert.DoesNotContain("Frame", Press(KeyCode.D));

        _screen = Press(KeyCode.Escape);
        Assert.Contains("[Pip] Play", _screen);
        Assert.DoesNotContain("MapPage", _screen);
    }

    [Fact]
    public void TheNodeLastEnteredIsWhereTheCursorStartsOnTheNextLaunch()
    {
        StartLevel(2);
        Assert.Contains("2: Rush Hour", Press(KeyCode.Escape));

        ToMenu();
        // The cursor starts on the node of the level entered before the relaunch, not on the
        // tutorial.
        Assert.Contains("[BusCursor] 2: Rush Hour", Press(KeyCode.Space));
    }

    [Fact]
    public void TutorialPagesTurnAndReachingTheNinthUnlocksReadTutorial()
    {
        ToMenu();
        Press(KeyCode.Space);
        Assert.Contains("[TutorialPage1] [Keyboard]", Press(KeyCode.Space));
        // Left on the first page stays there.
        Assert.Contains("[TutorialPage1]", Press(KeyCode.LeftArrow));
        Assert.Contains("[TutorialPage2]", Press(KeyCode.RightArrow));
        // Six D go from page 2 to page 8, so the achievement is not yet unlocked.
        Press(KeyCode.D, KeyCode.D, KeyCode.D, KeyCode.D, KeyCode.D, KeyCode.D);
        Assert.DoesNotContain("ReadTutorial", Save().AchievementList);
        Assert.Contains("[TutorialPage9]", Press(KeyCode.D));
        Assert.Equal("ReadTutorial", Save().AchievementList);
        // D on page 9, the last page, stays there.
        Assert.Contains("[TutorialPage9]", Press(KeyCode.D));

        string _screen = Press(KeyCode.Escape);
        Assert.DoesNotContain("TutorialPage", _screen);
        Assert.DoesNotContain("[Keyboard]", _screen);
        // Closing the pages leaves the cursor on the tutorial node, so D goes on to level 1.
        Assert.Contains("1: First Fare", Press(KeyCode.D));
    }

    [Fact]
    public void TheShorterSecondTutorialNeverUnlocksReadTutorial()
    {
        ToMenu();
        Press(KeyCode.Space, KeyCode.D, KeyCode.W);
        Assert.Contains("[SecondTutorialPage1]", Press(KeyCode.Space));
        // Ten D stop on page 4, the last page of the second tutorial.
        for (int i = 0; i < 10; i++)
            Press(KeyCode.D);
        Assert.Contains("[SecondTutorialPage4]", Show());
        Assert.Equal("", Save().AchievementList);
    }

    [Fact]
    public void DeathHQShowsTheCountsAndThePageForTheTensOfGoldAndUnlocksDeathInc()
    {
        // Twenty-three gold and four complete entries.
        WriteSave(Progress(23, 4));
        ToMenu();
        Press(KeyCode.Space, KeyCode.D, KeyCode.W, KeyCode.D, KeyCode.D, KeyCode.S);
        string _screen = Press(KeyCode.Space);
        // Twenty-three gold gives two tens, which shows page 3; the text lists 23, 4 and 23.
        Assert.Contains("[DeathHQPage3] 23\n4\n23", _screen);
        Assert.Contains("DeathInc", Save().AchievementList);
        // Left and then Escape leave the Death HQ page.
        Assert.DoesNotContain("DeathHQPage", Press(KeyCode.LeftArrow, KeyCode.Escape));
    }
}

public class AchievementTests : GameTest
{
    [Fact]
    public void StarThresholdsUnlockOnceEachShowOneAtATimeAndStayInTheSave()
    {
        // Ten gold and ten complete: only gold counts, so twenty stars is not reached.
        WriteSave(Progress(10, 10));
        ToMenu();
        // Both are written to the save by the time the menu shows.
        Assert.Equal("OneStar,TenStars", Save().AchievementList);
        Engine.Run(0.6f);
        // The icons show one at a time: the first by 4.2 seconds after launch, the second five
        // seconds later.
        Assert.Contains("[Icon] One Star", Show());
        Engine.Run(5f);
        Assert.Contains("[Icon] Ten Stars", Show());

        Press(KeyCode.Space, KeyCode.Escape);
        // Opening the map and returning does not add either achievement again.
        Assert.Equal("OneStar,TenStars", Save().AchievementList);

        ToMenu();
        Engine.Run(2f);
        // After a relaunch the stored achievements are not shown again.
        Assert.DoesNotContain("[Icon]", Show());
        Assert.Equal("OneStar,TenStars", Save().AchievementList);
    }
}
