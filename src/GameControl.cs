/*
 * Runs the game session from one scene object: it loads the save, waits for an optional Steam
 * connection, restores the audio settings and level progress, and then tracks the current level's
 * ghosts, cars and road nodes. Other scripts reach it through the static Init, and the move
 * counter and loading flag are static as well. Awake must create GameData before the coroutine
 * started in Start polls it. Bus seats are an array of codes (0 empty, 1 good, 2 bad, 3 neutral)
 * mirrored on the seat UI, and a win or loss is pushed to the game state queue.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the instance that last woke; other scripts reach this object through
    /// it.
    /// </summary>
    public static GameControl Init;
    /// <summary>
    /// When true, loading waits up to ten seconds for SteamIntegration before it continues.
    /// </summary>
    public bool SteamEnabled = false;

    public LevelData CurrentLevel;
    public BusSeatUI SeatUI;

    public GameObject MusicMenuOption;
    public GameObject SFXMenuOption;
    public GameObject WindowedMenuOption;

    public AudioClip CollectAngel;
    public AudioClip CollectDevil;
    public AudioClip CollectNeutral;

    public Text VersionDisplay;

    /// <summary>
    /// Comma-separated list held as a single static string.
    /// </summary>
    public static string PatreonNames = "Avery Example,Blake Sample,Casey Placeholder,Dana Fictional,Emery Testname,Finley Mockup,Gray Specimen,Harper Standin,Indigo Dummy,Jordan Surrogate";

    /// <summary>
    /// Created and initialised in Awake; IsLoaded signals when its data can be read, and
    /// SaveGameStats writes GameStats back.
    /// </summary>
    public static GameData GameSave;

    public GameObject LoadingPrompt;
    public Text LoadingTextLog;

    #region Common Variables
    /// <summary>
    /// Runs before Start, so GameSave exists before RetrieveSaveData polls it. SetWindowed gets the
    /// current fullScreen value, which reapplies the present mode along with its cursor visibility
    /// and resolution.
    /// </summary>
    private void Awake()
    {
        Init = this;
        SetWindowed(Screen.fullScreen);

        // The prompt stays up until RetrieveSaveData destroys it.
        LoadingPrompt.SetActive(true);

        GameSave = new GameData();
        GameSave.Init();
    }

    private void Start()
    {
        StartCoroutine(RetrieveSaveData());
        VersionDisplay.text = "v" + Application.version;
    }

    /// <summary>
    /// Holds back the rest of setup until data is ready. It polls the save once per fixed step and
    /// then waits 0.1 s. When Steam is enabled, it polls SteamLoaded until that is true or ten
    /// seconds pass. The Steam line is appended to the version text even if that wait timed out.
    /// </summary>
    IEnumerator RetrieveSaveData()
    {
        AddLoadingText("LOCAL- Loading save");
        while (!GameSave.IsLoaded)
        {
            Debug.Log("Waiting for game save");
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(0.1f);
        AddLoadingText("LOCAL- Load complete");

        // The deadline is computed once: if Time.time is 3, polling stops at 13 whether or not
        // Steam has loaded.
        float _waitTime = Time.time + 10f;
        if (SteamEnabled)
        {
            while (!SteamIntegration.SteamLoaded && Time.time < _waitTime)
            {
                yield return new WaitForFixedUpdate();
            }
            VersionDisplay.text += "\nSteam Connected";
        }

        // Achievements load only after the save and Steam waits have finished.
        Achievements.Init.LoadAchievementProgress();

        // A static flag other scripts can check. The prompt is destroyed rather than hidden, so it
        // cannot be shown again.
        LoadingComplete = true;
        Destroy(LoadingPrompt);

        // The version is assigned after this save call, so later calls, such as the ones in
        // SaveLevelProgress or ResetLevelProgress, are what carry it.
        GameSave.SaveGameStats();
        GameSave.GameStats.VersionNumber = Application.version;

        // Clears the seat state and the seat UI at startup; the returned flags are not needed
        // here.
        ResetBusSeats();

        SetMusic(GameSave.GameStats.MusicVol);
        SetSFX(GameSave.GameStats.SFXVol);

        // An empty stored string means no progress yet, so a fresh 50-level list of zeros is
        // created and saved.
        if (GameSave.GameStats.LevelProgress != "")
            LoadLevelProgress(GameSave.GameStats.LevelProgress);
        else
            ResetLevelProgress();
    }
    #endregion

    #region Object Management

    /// <summary>
    /// Counts MoveTick calls. It is static and is reset to zero by ClearMoveCount on a win or a
    /// loss.
    /// </summary>
    public static int _moveCount = 0;
    public static bool LoadingComplete = false;

    /// <summary>
    /// Filled by AddGhost, AddCar and AddNode, and emptied by the Clear methods when GridManager
    /// clears the grid.
    /// </summary>
    public List<Ghost> GhostList { get; private set; } = new List<Ghost>();
    public List<Car> CarList { get; private set; } = new List<Car>();
    public List<GridTile> NodeList { get; private set; } = new List<GridTile>();

    /// <summary>
    /// Overloaded by AddGhost(Ghost.GhostType), which seats a ghost on the bus instead of
    /// registering one.
    /// </summary>
    public void AddGhost(Ghost _object) { GhostList.Add(_object); }
    public void RemoveGhost(Ghost _object) { GhostList.Remove(_object); }

    public void AddNode(GridTile _tile) { NodeList.Add(_tile); }
    /// <summary>
    /// Each removal checks for a loss. Once the last node is gone while any ghost is still
    /// registered, the game ends as lost. Removing a tile that was never added still runs the
    /// check.
    /// </summary>
    public void RemoveNode(GridTile _tile) {
        NodeList.Remove(_tile);

        // If all the nodes are gone and ghosts still remain, LOSE GAME
        if (NodeList.Count == 0 && GhostList.Count > 0)
            LoseGame();
    }

    public void AddCar(Car _object) { CarList.Add(_object); }

    #endregion

    #region Level

    public void ClearGhosts() { GhostList.Clear(); }
    public void ClearNodes() { NodeList.Clear(); }
    public void ClearCars() { CarList.Clear(); }

    public void SetCurrentLevel(LevelData _level)
    {
        CurrentLevel = _level;
    }

    public static void ClearMoveCount()
    {
        _moveCount = 0;
    }

    /// <summary>
    /// Increments the counter, then calls InputTick(false) and ResetMove, in that order, on each
    /// registered car. Cars must not be added during the loop, since foreach over a List throws if
    /// the list changes.
    /// </summary>
    public void MoveTick()
    {
        _moveCount ++;

        foreach (Car _car in CarList)
        {
            _car.InputTick(false);
            _car.ResetMove();
        }
    }
    
    #endregion

    #region Game Flow

    /// <summary>
    /// Static, so any script can end the game. The move count is cleared and the result flag is set
    /// before the GameEnd state is queued and dequeued.
    /// </summary>
    public static void WinGame()
    {
        ClearMoveCount();

        StateGameEnd.GameWon = true;
        GameStateManager.Enqueue(GameStateManager.GameStates.GameEnd);
        GameStateManager.Dequeue();
    }

    /// <summary>
    /// Same sequence as WinGame with GameWon false; RemoveNode calls this when no nodes remain.
    /// </summary>
    public static void LoseGame()
    {
        ClearMoveCount();

        StateGameEnd.GameWon = false;
        GameStateManager.Enqueue(GameStateManager.GameStates.GameEnd);
        GameStateManager.Dequeue();
    }

    #endregion

    #region Bus Management

    /// <summary>
    /// Seat codes are 0 empty, 1 good, 2 bad and 3 neutral; index 0 is the front of the bus.
    /// </summary>
    public int[] BusSeats = new int[6];

    /// <summary>
    /// Empties every seat and reports which kinds were on board. Element 0 is true if any good
    /// ghost was seated, and element 1 if any bad ghost was. Neutral seats are cleared but not
    /// reported. For seats {1,0,3,0,0,2} the result is {true,true}.
    /// </summary>
    public bool[] ResetBusSeats()
    {
        bool[] _SeatsFilled = new bool[2];
        for (int i = 0; i < BusSeats.Length; i++)
        {
            if (BusSeats[i] == 1)
                _SeatsFilled[0] = true;
            if (BusSeats[i] == 2)
                _SeatsFilled[1] = true;

            BusSeats[i] = 0;
        }

        SeatUI.ClearSeats();
        return _SeatsFilled;
    }

    /// <summary>
    /// Scans all six seats; any nonzero code makes the result false.
    /// </summary>
    public bool IsBusEmpty()
    {
        bool _IsEmpty = true;
        for (int i = 0; i < BusSeats.Length; i++)
        {
            if (BusSeats[i] != 0)
                _IsEmpty = false;
        }

        return _IsEmpty;
    }

    /// <summary>
    /// When every seat is taken, it returns false and changes nothing. Otherwise it refreshes the
    /// card, plays the ghost's sound, seats the ghost and returns true. Good ghosts take the lowest
    /// free index and bad ghosts the highest, so the two fill from opposite ends.
    /// </summary>
    public bool AddGhost(Ghost.GhostType _type)
    {
        int _SeatsFilled = 0;
        for (int i = 0; i < BusSeats.Length; i++)
        {
            if (BusSeats[i] != 0)
                _SeatsFilled ++;
        }

        // Return false if out of room
        if (_SeatsFilled == BusSeats.Length)
            return false;

        // Reached only after the room check, so a full bus leaves the card unchanged.
        SpiritCard.Init.RefreshText(_type);
        switch (_type)
        {
            // Place at front
            case Ghost.GhostType.Good:
                Audio.Init.PlaySound(CollectAngel);
                for (int i = 0; i < BusSeats.Length; i++)
                {
                    if (BusSeats[i] == 0)
                    {
                        BusSeats[i] = 1;
                        SeatUI.SetSeat(i, Ghost.GhostType.Good);
                        break;
                    }
                }
                break;

            // Place at back
            case Ghost.GhostType.Bad:
                Audio.Init.PlaySound(CollectDevil);
                for (int i = BusSeats.Length - 1; i >= 0; i--)
                {
                    if (BusSeats[i] == 0)
                    {
                        BusSeats[i] = 2;
                        SeatUI.SetSeat(i, Ghost.GhostType.Bad);
                        break;
                    }
                }
                break;

            // Try a random seat, take the first free one if none found
            case Ghost.GhostType.Neutral:
                Audio.Init.PlaySound(CollectNeutral);
                bool _PlacedInMiddle = false;

                // 10 random attempts only for constrictive bus
                for (int i = 0; i < 10; i++)
                {
                    // Range with int arguments excludes the upper bound, which gives an index from
                    // 0 to 5.
                    int _seat = UnityEngine.Random.Range(0, BusSeats.Length);
                    if (BusSeats[_seat] == 0)
                    {
                        BusSeats[_seat] = 3;
                        SeatUI.SetSeat(_seat, Ghost.GhostType.Neutral);
                        _PlacedInMiddle = true;
                        break;
                    }
                }

                // If all ten random picks hit occupied seats, the first free seat from the front
                // is used; the earlier room check ensures one exists.
                if (!_PlacedInMiddle)
                {
                    for (int i = 0; i < BusSeats.Length; i++)
                    {
                        if (BusSeats[i] == 0)
                        {
                            BusSeats[i] = 3;
                            SeatUI.SetSeat(i, Ghost.GhostType.Neutral);
                            break;
                        }
                    }
                }
                break;
        }

        return true;
    }

    #endregion

    #region Prefs

    /// <summary>
    /// Levels are 0 off, 1 low and 2 on, wrapped by the setters.
    /// </summary>
    public int PrefMusic { get; private set; }
    public int PrefSFX { get; private set; }

    /// <summary>
    /// Cycles 0, 1, 2 and back to 0 through the modulo in SetMusic.
    /// </summary>
    public void ToggleMusic()
    {
        SetMusic(PrefMusic + 1);
    }

    public void ToggleSFX()
    {
        SetSFX(PrefSFX + 1);
    }

    public void ToggleWindowed()
    {
        SetWindowed(!Screen.fullScreen);
    }

    /// <summary>
    /// Applies the mode and hides the cursor in full screen, showing it in a window. The option's
    /// object name shows the mode the button switches to, not the current one.
    /// </summary>
    private void SetWindowed(bool _fullScreen)
    {
        Screen.fullScreen = _fullScreen;
        Cursor.visible = !_fullScreen;

        if (_fullScreen)
        {
            WindowedMenuOption.name = "Windowed";
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }
        else 
        {
            WindowedMenuOption.name = "Full Screen";
            SetWindowedSize(0.8f);
        }
    }

    /// <summary>
    /// Sizes the window to a 16:9 fraction of the monitor, fitted to the limiting side. On
    /// 2560x1080 at 0.8, 2560*9 exceeds 1080*16, so the height is 864 and the width 1536. On
    /// 1920x1200 the width is 1536 and the height 864.
    /// </summary>
    private void SetWindowedSize(float _perc)
    {
        // Screen is wider that 16 x 9, height is width to convert
        if (Screen.currentResolution.width * 9 > Screen.currentResolution.height * 16)
        {
            int _height = Mathf.RoundToInt(Screen.currentResolution.height * _perc);
            Screen.SetResolution(Mathf.RoundToInt(_height * 1.7777778f), _height, false);
        }
        else // Screen is narrower, assume 16 x 9, width to convert
        {
            int _width = Mathf.RoundToInt(Screen.currentResolution.width * _perc);
            Screen.SetResolution(_width, Mathf.RoundToInt(_width * 0.5625f), false);
        }
    }

    /// <summary>
    /// Wraps the value with % 3, so ToggleMusic's 2 + 1 becomes 0. A negative value stays negative
    /// under %, so the label gets no suffix.
    /// </summary>
    public void SetMusic(int _music)
    {
        PrefMusic = _music % 3;
        Audio.Init.SetAudioVolume(PrefMusic);

        // The option's GameObject name carries the label text, rebuilt from the prefix on each
        // call.
        MusicMenuOption.name = "Music: ";
        switch (PrefMusic)
        {
            case 0: MusicMenuOption.name += "Off"; break;
            case 1: MusicMenuOption.name += "Low"; break;
            case 2: MusicMenuOption.name += "On"; break;
        }
    }

    /// <summary>
    /// Same wrap and labelling as SetMusic, applied to sound effects.
    /// </summary>
    public void SetSFX(int _sfx)
    {
        PrefSFX = _sfx % 3;
        Audio.Init.SetSFXVolume(PrefSFX);

        SFXMenuOption.name = "SFX: ";
        switch (PrefSFX)
        {
            case 0: SFXMenuOption.name += "Off"; break;
            case 1: SFXMenuOption.name += "Low"; break;
            case 2: SFXMenuOption.name += "On"; break;
        }
    }

    /// <summary>
    /// One string per level, indexed by level number, each holding an integer that SetLevelProgress
    /// parses.
    /// </summary>
    public string[] PrefLevelProgress { get; private set; }

    /// <summary>
    /// Splits the stored comma list. A list shorter than 50 has entry 29 set to "2", is padded with
    /// "0" up to 50 entries, and is saved back. A list of 50 or more entries is kept as it is.
    /// </summary>
    private void LoadLevelProgress(string _progress)
    {
        PrefLevelProgress = _progress.Split(',');

        if (PrefLevelProgress.Length < 50)
        {
            PrefLevelProgress[29] = "2";
            Debug.Log("===UPDATING LEVEL PROGRESS===");
            string[] _paddedProgress = new string[50];
            for (int i = 0; i < _paddedProgress.Length; i++)
            {
                if (i < PrefLevelProgress.Length)
                    _paddedProgress[i] = PrefLevelProgress[i];
                else
                    _paddedProgress[i] = "0";
            }

            PrefLevelProgress = _paddedProgress;
            SaveLevelProgress();
        }
    }

    /// <summary>
    /// Joins the entries with commas and no trailing comma, so {"1","0","2"} becomes "1,0,2", then
    /// saves it.
    /// </summary>
    public void SaveLevelProgress()
    {
        string _levelProgress = "";
        for (int i = 0; i < PrefLevelProgress.Length; i++)
            _levelProgress += PrefLevelProgress[i] + (i != PrefLevelProgress.Length - 1 ? "," : "");

        GameSave.GameStats.LevelProgress = _levelProgress;
        GameSave.SaveGameStats();
    }

    /// <summary>
    /// Builds the 50-entry zero array and its string form in one pass, then saves.
    /// </summary>
    public void ResetLevelProgress()
    {
        string _levelProgress = "";
        PrefLevelProgress = new string[50];
        for (int i = 0; i < PrefLevelProgress.Length; i++)
        {
            _levelProgress += "0" + (i != PrefLevelProgress.Length - 1 ? "," : "");
            PrefLevelProgress[i] = "0";
        }

        GameSave.GameStats.LevelProgress = _levelProgress;
        GameSave.SaveGameStats();
    }

    /// <summary>
    /// Only raises a level's value: storing 1 over "2" is ignored and triggers no save. The level
    /// number must be a valid index, and the stored entry must parse as an int.
    /// </summary>
    public void SetLevelProgress(int _levelNum, int _levelProgress)
    {
        if (_levelProgress > int.Parse(PrefLevelProgress[_levelNum]))
        {
            PrefLevelProgress[_levelNum] = _levelProgress.ToString();
            SaveLevelProgress();
        }
    }

    #endregion

    #region Save Conversion

    public void VersionControl()
    {
        if (GameSave.GameStats.VersionNumber != Application.version)
        {
        }
    }

    #endregion

    /// <summary>
    /// Appends one line to the loading log shown while the prompt is up.
    /// </summary>
    public void AddLoadingText(string _string)
    {
        LoadingTextLog.text += _string + "\n";
    }

}
