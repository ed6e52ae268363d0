using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Launches the example's scene in a fresh save folder, as the example does, and plays it with
/// keys. Tests run one at a time, so the statics of the game are reset before each launch.
/// </summary>
public static class Harness
{
    public static string Folder;
    public static Scene Scene;

    public static string SavePath => Path.Combine(Folder, "DDAB_Save.dat");
    public static string CloudPath => Path.Combine(Folder, "SteamCloud", "PlayerStats.dat");

    public static void NewFolder() => Folder = Directory.CreateTempSubdirectory("game").FullName;

    /// <summary>Builds the scene in the current folder and runs its first frame.</summary>
    public static string Launch(bool _steam = false)
    {
        Application.persistentDataPath = Folder;
        Facepunch.Steamworks.Client.Instance?.Dispose();
        GameStateManager.StateQueue.Clear();
        GameControl.LoadingComplete = false;
        GameControl._moveCount = 0;
        StateMenu.SkipToLevelSelect = false;
        StateGameInit.CurrentLevel = null;
        StateGameInit.LevelReset = false;
        StateGameEnd.GameWon = StateGameEnd.WrongDropoff = StateGameEnd.ReturnOverride = StateGameEnd.LevelReset = false;
        SteamIntegration.SteamLoaded = false;
        InputControl.ActiveControl = InputControl.ActiveControlState.Keyboard;
        Screen.fullScreen = true;
        Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        Engine.Reset();
        Scene = Scene.Build(_steam);
        Engine.Step();
        return Show();
    }

    /// <summary>Launches and waits out the splash, which leaves after three seconds.</summary>
    public static string ToMenu(bool _steam = false)
    {
        Launch(_steam);
        Engine.Run(3.6f);
        return Show();
    }

    public static string Show() => TextScreen.Render(Scene);

    public static string Press(params KeyCode[] _keys)
    {
        foreach (KeyCode _key in _keys)
        {
            Engine.Press(_key);
            Engine.Run(0.3f);
        }
        return Show();
    }

    /// <summary>From the main menu: Play, then the arrows from the tutorial node to level n, then Confirm.</summary>
    public static string StartLevel(int _number)
    {
        ToMenu();
        Press(KeyCode.Space);
        Press(new[] { KeyCode.D, KeyCode.W, KeyCode.D, KeyCode.D }[..(_number == 1 ? 1 : _number + 1)]);
        return Press(KeyCode.Space);
    }

    public static GameStats Save() => JsonUtility.FromJson<GameStats>(File.ReadAllText(SavePath));

    public static void WriteSave(string _levelProgress, string _achievements = "")
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(new GameStats { LevelProgress = _levelProgress, AchievementList = _achievements }));
    }

    /// <summary>n entries of each value, joined as the save keeps them.</summary>
    public static string Progress(int _gold, int _done, int _total = 50) =>
        string.Join(",", Enumerable.Range(0, _total).Select(i => i < _gold ? "2" : i < _gold + _done ? "1" : "0"));
}

/// <summary>Each test starts in a fresh save folder, removed after it.</summary>
public abstract class GameTest : System.IDisposable
{
    protected GameTest() => Harness.NewFolder();

    public void Dispose()
    {
        Facepunch.Steamworks.Client.Instance?.Dispose();
        Directory.Delete(Harness.Folder, true);
        Xunit.Assert.Empty(Engine.Errors);
    }
}
