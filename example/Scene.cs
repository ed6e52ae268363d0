/*
 * Builds the game's whole object hierarchy in code: a Managers object that holds every manager and
 * state component, then the menus, level select, prefab templates, game grid, in-game UI and end
 * screens, with each component's fields wired to placeholder sprites, clips and the objects they
 * drive. The helpers add children under a moving Parent, and Group swaps that parent while its
 * callback runs, so nesting in the code mirrors nesting in the hierarchy. Map sprites are
 * registered in MapChars or RoadExits, which the text screen reads later to draw the grid. Create
 * leaves Root inactive, so a scene should come from Build, which activates Root only after every
 * field is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as Unity would load it: the real classes of src/ on
/// GameObjects, every public field that a script reads set as the inspector would, and blank
/// placeholder sprites and clips named for the field they fill. Each map sprite carries the
/// character that the text screen draws for it.
/// </summary>
public class Scene
{
    /// <summary>
    /// Folder under the application's base directory that holds the Level_N.png images NewLevel
    /// reads; a missing image makes File.ReadAllBytes throw in the middle of Build.
    /// </summary>
    public const string LevelFolder = "Levels";

    /// <summary>The character drawn on the map for each sprite that is not a road.</summary>
    public readonly Dictionary<Sprite, char> MapChars = new Dictionary<Sprite, char>();
    /// <summary>Each road sprite's exits before rotation: 1 north, 2 east, 4 south, 8 west.</summary>
    public readonly Dictionary<Sprite, int> RoadExits = new Dictionary<Sprite, int>();

    /// <summary>
    /// Root is the scene's top object. GameGrid is also matched by reference in TextScreen, where
    /// it switches from listing sprites to drawing the map.
    /// </summary>
    public GameObject Root, GameGrid;
    /// <summary>
    /// Kept so TextScreen can find this transform and turn its x scale into the goodness bar.
    /// </summary>
    public Transform GoodnessMask;

    /// <summary>
    /// The transform that Add attaches new objects to. Group changes it only while its callback
    /// runs, and the prefab section saves and restores it by hand.
    /// </summary>
    Transform Parent;

    #region Helpers

    /// <summary>
    /// Passing false to SetParent keeps the new object's default local position, rotation and scale
    /// under Parent instead of preserving its world placement.
    /// </summary>
    GameObject Add(string _name, params Type[] _components)
    {
        GameObject _go = new GameObject(_name, _components);
        _go.transform.SetParent(Parent, false);
        return _go;
    }

    /// <summary>Adds a child of the current parent and makes it the parent of what follows inside _fill.</summary>
    GameObject Group(string _name, Action<GameObject> _fill, params Type[] _components)
    {
        // The object is added under the outer parent before the swap, so it is a sibling of what
        // came before and the parent of everything _fill adds.
        GameObject _go = Add(_name, _components);
        Transform _outer = Parent;
        Parent = _go.transform;
        _fill(_go);
        // Restoring the outer parent is what lets groups nest: after an inner Group returns, the
        // outer callback goes on adding to its own object.
        Parent = _outer;
        return _go;
    }

    /// <summary>
    /// The RectTransform is given at creation so the Text sits on a UI-style object; the text
    /// starts empty unless one is passed.
    /// </summary>
    Text UIText(string _name, string _text = "")
    {
        Text _field = Add(_name, typeof(RectTransform)).AddComponent<Text>();
        _field.text = _text;
        return _field;
    }

    Image UIImage(string _name, Sprite _sprite)
    {
        Image _image = Add(_name, typeof(RectTransform)).AddComponent<Image>();
        _image.sprite = _sprite;
        return _image;
    }

    /// <summary>
    /// With no sprite given the renderer starts empty, and TextScreen lists nothing for it until a
    /// script sets one.
    /// </summary>
    SpriteRenderer Renderer(string _name, Sprite _sprite = null)
    {
        SpriteRenderer _renderer = Add(_name).AddComponent<SpriteRenderer>();
        _renderer.sprite = _sprite;
        return _renderer;
    }

    /// <summary>
    /// Several sprites may share one character: the five fragile road pieces all draw as '='.
    /// </summary>
    Sprite MapSprite(string _name, char _char)
    {
        Sprite _sprite = new Sprite(_name);
        MapChars[_sprite] = _char;
        return _sprite;
    }

    /// <summary>
    /// Makes one sprite per character, numbered from 1. For example "Heck" with "Kkk" gives Heck1
    /// drawn as 'K', then Heck2 and Heck3 drawn as 'k'.
    /// </summary>
    Sprite[] MapSprites(string _name, string _chars)
    {
        Sprite[] _sprites = new Sprite[_chars.Length];
        for (int i = 0; i < _chars.Length; i++)
            _sprites[i] = MapSprite(_name + (i + 1), _chars[i]);
        return _sprites;
    }

    /// <summary>
    /// Road sprites go into RoadExits and not MapChars, so the map draws them from their exits
    /// after rotation instead of from a fixed character.
    /// </summary>
    Sprite Road(string _name, int _exits)
    {
        Sprite _sprite = new Sprite(_name);
        RoadExits[_sprite] = _exits;
        return _sprite;
    }

    /// <summary>
    /// 44100 * 60 samples at 44100 Hz is one minute of two-channel audio; the final false asks for
    /// a clip that is not streamed.
    /// </summary>
    static AudioClip Clip(string _name) => AudioClip.Create(_name, 44100 * 60, 2, 44100, false);

    /// <summary>A prompt image that shows the keyboard or controller sprite and bobs.</summary>
    GameObject Prompt(string _name)
    {
        // The image starts with no sprite; the keyboard and controller placeholders are handed to
        // ControlPromptSwitcher instead.
        GameObject _go = UIImage(_name, null).gameObject;
        ControlPromptSwitcher _switcher = _go.AddComponent<ControlPromptSwitcher>();
        _switcher.Keyboard = new Sprite("Keyboard");
        _switcher.Controller = new Sprite("Controller");
        _go.AddComponent<AnimateImage>().VerticalOnly = true;
        return _go;
    }

    /// <summary>
    /// SteamKey is the key with "ACH_" in front, so "OneStar" gives "ACH_OneStar".
    /// </summary>
    Achievement NewAchievement(string _key, string _title)
    {
        Achievement _achievement = ScriptableObject.CreateInstance<Achievement>();
        _achievement.name = _key;
        _achievement.Key = _key;
        _achievement.SteamKey = "ACH_" + _key;
        _achievement.Title = _title;
        _achievement.Icon = new Sprite("Icon");
        return _achievement;
    }

    /// <summary>
    /// The asset name also chooses the image file: level 2 is named Level_2 and reads
    /// Levels/Level_2.png. The 2×2 size is only a starting value, because LoadImage resizes the
    /// texture to the image it loads.
    /// </summary>
    LevelData NewLevel(int _number, string _name, int _busTimer)
    {
        LevelData _level = ScriptableObject.CreateInstance<LevelData>();
        _level.name = "Level_" + _number;
        _level.LevelNumber = _number;
        _level.LevelName = _name;
        _level.BusTimer = _busTimer;
        _level.LevelImage = new Texture2D(2, 2);
        _level.LevelImage.LoadImage(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, LevelFolder, _level.name + ".png")));
        return _level;
    }

    #endregion

    /// <summary>
    /// Builds everything under an inactive root, then activates it, so Awake runs in creation
    /// order once every field is set.
    /// </summary>
    public static Scene Build(bool _steamEnabled = false)
    {
        // Create runs entirely while Root is inactive, and activation comes only afterwards.
        Scene _scene = new Scene();
        _scene.Create(_steamEnabled);
        _scene.Root.SetActive(true);
        return _scene;
    }

    void Create(bool _steamEnabled)
    {
        // Root is deactivated before anything is added, so no component under it wakes while its
        // fields are still empty.
        Root = new GameObject("Scene");
        Root.SetActive(false);
        Parent = Root.transform;

        #region Managers, which stay active

        // The managers and game states all share this one object, and their AddComponent order is
        // the order in which they wake.
        GameObject _managers = Add("Managers");
        _managers.AddComponent<GameStateManager>();
        GameControl _control = _managers.AddComponent<GameControl>();
        _managers.AddComponent<GameEvents>();
        _managers.AddComponent<InputControl>();
        Audio _audio = _managers.AddComponent<Audio>();
        GridSprites _sprites = _managers.AddComponent<GridSprites>();
        Achievements _achievements = _managers.AddComponent<Achievements>();
        SteamIntegration _steam = _managers.AddComponent<SteamIntegration>();
        StateSplash _splash = _managers.AddComponent<StateSplash>();
        StateMenu _menu = _managers.AddComponent<StateMenu>();
        StateCredits _credits = _managers.AddComponent<StateCredits>();
        StateGameInit _gameInit = _managers.AddComponent<StateGameInit>();
        // StateGamePlay needs no fields set here, so no variable keeps it.
        _managers.AddComponent<StateGamePlay>();
        StateGameEnd _gameEnd = _managers.AddComponent<StateGameEnd>();

        // The --steam flag from the command line reaches the game through this field.
        _control.SteamEnabled = _steamEnabled;
        _control.CollectAngel = Clip("CollectAngel");
        _control.CollectDevil = Clip("CollectDevil");
        _control.CollectNeutral = Clip("CollectNeutral");
        _audio.GameTransition = Clip("GameTransition");
        _audio.BreakRoad = Clip("BreakRoad");
        _audio.DeliverHeaven = Clip("DeliverHeaven");
        _audio.DeliverHeck = Clip("DeliverHeck");
        // SteamIntegration is given the same GameControl and Achievements instances that sit on
        // this object.
        _steam.GameControl = _control;
        _steam.Achievements = _achievements;

        #endregion

        #region Map sprites

        // Exit bits before rotation. RoadCurve is N | W = 9 and RoadOne is W = 8; TextScreen
        // rotates these bits by the tile's z angle.
        const int N = 1, E = 2, S = 4, W = 8;
        _sprites.RoadOne = Road("RoadOne", W);
        _sprites.RoadStraight = Road("RoadStraight", E | W);
        _sprites.RoadCurve = Road("RoadCurve", N | W);
        _sprites.RoadThree = Road("RoadThree", N | E | W);
        _sprites.RoadFour = Road("RoadFour", N | E | S | W);
        // With no exits, a RoadZero tile is drawn as 'o', the first road character.
        _sprites.RoadZero = Road("RoadZero", 0);
        // Fragile and broken roads are plain map characters, so they draw as '=' and '%' whatever
        // their rotation.
        _sprites.FragileRoadOne = MapSprite("FragileRoadOne", '=');
        _sprites.FragileRoadStraight = MapSprite("FragileRoadStraight", '=');
        _sprites.FragileRoadCurve = MapSprite("FragileRoadCurve", '=');
        _sprites.FragileRoadThree = MapSprite("FragileRoadThree", '=');
        _sprites.FragileRoadFour = MapSprite("FragileRoadFour", '=');
        _sprites.BrokenRoadOne = MapSprite("BrokenRoadOne", '%');
        _sprites.BrokenRoadStraight = MapSprite("BrokenRoadStraight", '%');
        _sprites.BrokenRoadCurve = MapSprite("BrokenRoadCurve", '%');
        _sprites.BrokenRoadThree = MapSprite("BrokenRoadThree", '%');
        _sprites.BrokenRoadFour = MapSprite("BrokenRoadFour", '%');
        _sprites.Empty = MapSprite("Empty", ' ');
        // Corner, Edge and Filler are arrays holding a single sprite each.
        _sprites.Corner = MapSprites("Corner", "#");
        _sprites.Edge = MapSprites("Edge", "#");
        _sprites.Filler = MapSprites("Filler", ".");
        _sprites.Heck = MapSprites("Heck", "Kkk");
        _sprites.HeckClose = MapSprites("HeckClose", "k_");
        _sprites.Heaven = MapSprites("Heaven", "Aaa");
        _sprites.HeavenClose = MapSprites("HeavenClose", "a_");
        _sprites.Buildings = MapSprites("Building", "HH");
        _sprites.GoodGhost = MapSprite("GoodGhost", 'G');
        _sprites.BadGhost = MapSprite("BadGhost", 'B');
        _sprites.NeutralGhost = MapSprite("NeutralGhost", 'N');
        _sprites.NeutralGhostBlue = MapSprite("NeutralGhostBlue", 'N');
        _sprites.CarRight = MapSprite("CarRight", 'C');
        _sprites.CarLeft = MapSprite("CarLeft", 'C');
        _sprites.CarUp = MapSprite("CarUp", 'C');
        _sprites.CarDown = MapSprite("CarDown", 'C');
        _sprites.GasCan = MapSprite("GasCan", 'F');

        #endregion

        #region Splash, loading and version

        _splash.SelteNixIntro = Clip("SelteNixIntro");
        _splash.LogoSprites = new[] { new Sprite("LogoSprite1"), new Sprite("LogoSprite2"), new Sprite("LogoSprite3"), new Sprite("LogoSprite4") };
        // Group runs its callback at once, so LogoRenderer is set as a child of SplashScreen
        // before the group is returned.
        _splash.SplashScreen = Group("SplashScreen", _ => _splash.LogoRenderer = Renderer("LogoRenderer"));
        _control.LoadingPrompt = Group("LoadingPrompt", _ => _control.LoadingTextLog = UIText("LoadingTextLog"), typeof(RectTransform));
        _control.VersionDisplay = UIText("VersionDisplay");

        #endregion

        #region Main menu

        // Still null when declared; Group runs its callback synchronously, so the callback sets it
        // before the lines after the group use it.
        TabGroup _tabs = null;
        GameObject _mainMenu = Group("MainMenu", _go =>
        {
            _tabs = _go.AddComponent<TabGroup>();
            _tabs.TabButtons = new List<TabButton>();
            _tabs.ObjectsToSwap = new List<GameObject>();
            // The order matters: index 0 is Play, and indices 1 to 3 (Music, SFX, Windowed) are
            // wired by index below, so inserting or reordering names here shifts those links.
            foreach (string _name in new[] { "Play", "Music", "SFX", "Windowed", "Discord", "Credits", "Quit" })
            {
                // Each tab is its own group carrying a RectTransform, an Image and a TabButton,
                // with a Pip image and a Label as children.
                Group(_name, _tab =>
                {
                    TabButton _button = _tab.AddComponent<TabButton>();
                    _button.TabGroup = _tabs;
                    _button.OnTabSelected = new UnityEvent();
                    _button.OnTabDeselected = new UnityEvent();
                    _button.Pip = UIImage("Pip", new Sprite("Pip")).gameObject;
                    // The label starts empty, and its GetName component is given the tab's
                    // transform.
                    UIText("Label").gameObject.AddComponent<GetName>().Trans = _tab.transform;
                    _tabs.TabButtons.Add(_button);
                }, typeof(RectTransform), typeof(Image));
            }
        }, typeof(RectTransform));
        // The first tab, Play, starts selected.
        _tabs.SelectedTab = _tabs.TabButtons[0];
        _tabs.MenuSelect = Clip("MenuSelect");
        _tabs.MenuConfirm = Clip("MenuConfirm");
        _tabs.MainMenu = _mainMenu;
        _control.MusicMenuOption = _tabs.TabButtons[1].gameObject;
        _control.SFXMenuOption = _tabs.TabButtons[2].gameObject;
        _control.WindowedMenuOption = _tabs.TabButtons[3].gameObject;
        // Selecting one of these three tabs calls the matching toggle on GameControl.
        _tabs.TabButtons[1].OnTabSelected.AddListener(_control.ToggleMusic);
        _tabs.TabButtons[2].OnTabSelected.AddListener(_control.ToggleSFX);
        _tabs.TabButtons[3].OnTabSelected.AddListener(_control.ToggleWindowed);
        // A single menu object is shared by the menu, splash and credits states.
        _menu.MainMenu = _splash.MainMenu = _credits.MainMenu = _mainMenu;
        _menu.MenuMusic = Clip("MenuMusic");

        #endregion

        // The credits screen is one object given both to the credits state and to the splash
        // state.
        _credits.CreditsScreen = _splash.CreditsMenu = Group("CreditsScreen", _go =>
        {
            UIImage("CreditsBackground", new Sprite("CreditsBackground"));
            _go.AddComponent<PopulatePatreon>().NameList = UIText("NameList");
        }, typeof(RectTransform));

        #region Achievements

        // Each achievement's key, Steam key and asset name all come from its first argument.
        Achievement _oneStar = NewAchievement("OneStar", "One Star"), _tenStars = NewAchievement("TenStars", "Ten Stars"),
            _twentyStars = NewAchievement("TwentyStars", "Twenty Stars"), _thirtyStars = NewAchievement("ThirtyStars", "Thirty Stars"),
            _fourtyStars = NewAchievement("FourtyStars", "Fourty Stars"), _allStar = NewAchievement("AllStar", "All Star"),
            _readTutorial = NewAchievement("ReadTutorial", "Read Tutorial"), _deathInc = NewAchievement("DeathInc", "Death Inc");
        // AllAchievements holds all eight. StateMenu gets only the six star achievements, and
        // LevelSelect gets ReadTutorial and DeathInc below.
        _achievements.AllAchievements = new[] { _oneStar, _tenStars, _twentyStars, _thirtyStars, _fourtyStars, _allStar, _readTutorial, _deathInc };
        _menu.OneStar = _oneStar;
        _menu.TenStars = _tenStars;
        _menu.TwentyStars = _twentyStars;
        _menu.ThirtyStars = _thirtyStars;
        _menu.FourtyStars = _fourtyStars;
        _menu.AllStar = _allStar;

        #endregion

        #region Level select

        // Set inside the callback below; it is read again once the group has been built.
        LevelSelect _select = null;
        GameObject _levelSelect = Group("LevelSelect", _go =>
        {
            _select = _go.AddComponent<LevelSelect>();
            Dictionary<string, LevelSelectNode> _nodes = new Dictionary<string, LevelSelectNode>();
            // Node adds under the current Parent, so each node becomes a child of the map page
            // whose callback calls it. Nodes given no level (the two tutorials and Death_HQ) keep
            // a null Level.
            void Node(string _name, float _x, float _y, LevelData _level = null)
            {
                GameObject _node = Add(_name, typeof(RectTransform));
                _node.transform.localPosition = new Vector3(_x, _y, 0);
                _nodes[_name] = _node.AddComponent<LevelSelectNode>();
                _nodes[_name].Level = _level;
            }
            _select.MapPages = new[]
            {
                Group("MapPage1", _ =>
                {
                    UIImage("MapPage1Art", new Sprite("MapPage1"));
                    Node("Level_Tutorial", -300, -100);
                    // The last argument is the level's bus timer: 20 here, 38 for Rush Hour and 14
                    // for Running on Fumes.
                    Node("Level_1", -100, -100, NewLevel(1, "First Fare", 20));
                    Node("Level_Tutorial_2", -100, 100);
                    Node("Level_2", 100, 100, NewLevel(2, "Rush Hour", 38));
                }, typeof(RectTransform)),
                Group("MapPage2", _ =>
                {
                    UIImage("MapPage2Art", new Sprite("MapPage2"));
                    Node("Level_3", -300, 100, NewLevel(3, "Running on Fumes", 14));
                    Node("Death_HQ", -300, -100);
                }, typeof(RectTransform)),
            };
            // Each link is set in both directions. Link("Level_1", null, "Level_Tutorial_2") sets
            // Level_1.North and Level_Tutorial_2.South. Both names must already be nodes, or the
            // dictionary throws.
            void Link(string _from, string _east, string _north)
            {
                if (_east != null) { _nodes[_from].East = _nodes[_east]; _nodes[_east].West = _nodes[_from]; }
                if (_north != null) { _nodes[_from].North = _nodes[_north]; _nodes[_north].South = _nodes[_from]; }
            }
            Link("Level_Tutorial", "Level_1", null);
            Link("Level_1", null, "Level_Tutorial_2");
            Link("Level_Tutorial_2", "Level_2", null);
            // This link joins the last node on page 1 to the first node on page 2, so moving east
            // from Level_2 leads onto the next map page.
            Link("Level_2", "Level_3", null);
            // Death_HQ sits below Level_3 on page 2 (y -100 against 100), so Level_3 is Death_HQ's
            // north and Death_HQ is Level_3's south.
            Link("Death_HQ", null, "Level_3");
            // The cursor starts on the first tutorial node.
            _select.CurrentNode = _nodes["Level_Tutorial"];

            _select.BusCursor = UIImage("BusCursor", new Sprite("BusCursor")).gameObject;
            _select.CompleteFrame = UIImage("CompleteFrame", new Sprite("CompleteFrame")).gameObject;
            _select.GoldFrame = UIImage("GoldFrame", new Sprite("GoldFrame")).gameObject;
            _select.LevelName = UIText("LevelName");
            // Page counts: 9 tutorial pages, 4 pages for the second tutorial and 6 for Death HQ,
            // each one hidden by Pages.
            _select.TutorialPages = Pages("TutorialPage", 9);
            _select.SecondTutorialPages = Pages("SecondTutorialPage", 4);
            _select.DeathHQPages = Pages("DeathHQPage", 6);
            _select.ProgressCount = UIText("ProgressCount").gameObject;
            _select.TutorialReturnPrompt = Prompt("TutorialReturnPrompt");
        }, typeof(RectTransform));
        _select.MainMenu = _mainMenu;
        // One level-select object is handed to LevelSelect, TabGroup, StateMenu and StateSplash.
        _select.LevelSelectMenu = _tabs.LevelSelect = _menu.LevelSelectObject = _splash.LevelSelect = _levelSelect;
        // The level select reuses the menu's select and confirm clips rather than making its own.
        _select.MenuSelect = _tabs.MenuSelect;
        _select.MenuConfirm = _tabs.MenuConfirm;
        _select.ReadTutorial = _readTutorial;
        _select.DeathInc = _deathInc;

        #endregion

        #region Prefabs, under an inactive holder

        // The prefabs get their own root object outside Root and stay inactive for good, so their
        // components never wake and TextScreen's walk skips them.
        Transform _sceneParent = Parent;
        GameObject _prefabs = new GameObject("Prefabs");
        _prefabs.SetActive(false);
        Parent = _prefabs.transform;

        GridTile _tilePrefab = null;
        // The tile template's TileSprite renderer starts on the Empty sprite, which draws as a
        // space.
        Group("GridTile", _go => (_tilePrefab = _go.AddComponent<GridTile>()).TileSprite = Renderer("TileSprite", _sprites.Empty));

        Player _bus = null;
        GameObject _busPrefab = Group("Player", _go =>
        {
            _go.AddComponent<GridObject>();
            _bus = _go.AddComponent<Player>();
            // The bus direction sprites are registered as map characters, so the map shows the bus
            // as an arrow for the way it faces.
            _bus.BusUp = MapSprite("BusUp", '^');
            _bus.BusDown = MapSprite("BusDown", 'v');
            _bus.BusLeft = MapSprite("BusLeft", '<');
            _bus.BusRight = MapSprite("BusRight", '>');
            // The bus renderer starts facing right.
            _bus.PlayerSprite = Renderer("PlayerSprite", _bus.BusRight);
            _bus.TimerTextBackground = Add("TimerTextBackground").AddComponent<TextMesh>();
            _bus.TimerText = Add("TimerText").AddComponent<TextMesh>();
            _bus.BusMove = Clip("BusMove");
            _bus.GasPickup = Clip("GasPickup");
        });
        GameObject _ghostPrefab = Group("Ghost", _go =>
        {
            _go.AddComponent<GridObject>();
            _go.AddComponent<Ghost>().GhostSprite = Renderer("GhostSprite", _sprites.NeutralGhost);
        });
        GameObject _carPrefab = Group("Car", _go =>
        {
            _go.AddComponent<GridObject>();
            _go.AddComponent<Car>().CarSprite = Renderer("CarSprite", _sprites.CarRight);
        });
        GameObject _gasPrefab = Group("GasCan", _go =>
        {
            _go.AddComponent<GridObject>();
            Renderer("GasCanSprite", _sprites.GasCan);
        });
        Parent = _sceneParent;

        #endregion

        #region Game grid and game UI

        // Parent has been restored to Root, so the grid goes under the scene again. It starts
        // inactive, while the managers under Root wake when Root is activated.
        GameGrid = Add("GameGrid");
        GameGrid.SetActive(false);
        GridManager _grid = GameGrid.AddComponent<GridManager>();
        _grid.GridTile = _tilePrefab;
        // The grid manager is handed each template's GridObject component, not its GameObject.
        _grid.Player = _busPrefab.GetComponent<GridObject>();
        _grid.GhostObj = _ghostPrefab.GetComponent<GridObject>();
        _grid.Car = _carPrefab.GetComponent<GridObject>();
        _grid.GasCan = _gasPrefab.GetComponent<GridObject>();

        GameObject _gameUI = Group("GameUI", _ =>
        {
            Group("BusSeatUI", _seats =>
            {
                // The same BusSeatUI is stored on GameControl.
                BusSeatUI _seatUI = _control.SeatUI = _seats.AddComponent<BusSeatUI>();
                // Six seat renderers, BusSeat1 to BusSeat6, each starting with no sprite.
                _seatUI.BusSeat = new SpriteRenderer[6];
                for (int i = 0; i < 6; i++)
                    _seatUI.BusSeat[i] = Renderer("BusSeat" + (i + 1));
            });
            Group("SpiritCard", _card =>
            {
                SpiritCard _spiritCard = _card.AddComponent<SpiritCard>();
                _spiritCard.IDPhoto = Renderer("IDPhoto");
                // The mask transform is also kept on the scene, for TextScreen's goodness bar.
                _spiritCard.GoodnessMask = GoodnessMask = Add("GoodnessMask").transform;
                _spiritCard.TextField = Add("TextField").AddComponent<TextMesh>();
            });
        });
        // GameUI starts hidden like the grid, and both are handed to StateGameInit and
        // StateGameEnd.
        _gameUI.SetActive(false);
        _gameInit.GameGrid = _gameEnd.GameGrid = GameGrid;
        _gameInit.GameUI = _gameEnd.GameUI = _gameUI;
        _gameInit.GameStart = Clip("GameStart");
        // Two gameplay tracks are supplied as an array.
        _gameInit.GameplayMusic = new[] { Clip("GameplayMusic1"), Clip("GameplayMusic2") };

        #endregion

        #region Win and lose screens, achievement pop-up

        _gameEnd.WinScreen = Group("WinScreen", _ =>
        {
            UIImage("WinScreenArt", new Sprite("WinScreen"));
            _gameEnd.WinScreenGold = UIImage("WinScreenGold", new Sprite("WinScreenGold")).gameObject;
            _gameEnd.WinScreenPrompt = Prompt("WinScreenPrompt");
        }, typeof(RectTransform));
        // Both end screens are hidden at creation, and each gets a control prompt.
        _gameEnd.WinScreen.SetActive(false);
        _gameEnd.LoseScreen = Group("LoseScreen", _ =>
        {
            UIImage("LoseScreenArt", new Sprite("LoseScreen"));
            _gameEnd.LoseScreenPrompt = Prompt("LoseScreenPrompt");
        }, typeof(RectTransform));
        _gameEnd.LoseScreen.SetActive(false);
        _gameEnd.GameWin = Clip("GameWin");
        _gameEnd.GameWinStar = Clip("GameWinStar");
        _gameEnd.GameLose = Clip("GameLose");

        // The achievement pop-up is left active; its Icon starts with no sprite and its Title
        // starts empty.
        Group("AchievementPopup", _go =>
        {
            AchievementPopup _popup = _achievements.Popup = _go.AddComponent<AchievementPopup>();
            _popup.Anim = _go.AddComponent<Animator>();
            _popup.Icon = UIImage("Icon", null);
            _popup.Title = UIText("Title");
        }, typeof(RectTransform));

        #endregion
    }

    /// <summary>
    /// Each page is an image whose sprite shares the object's name, numbered from 1 and inactive.
    /// Pages("DeathHQPage", 6) gives DeathHQPage1 to DeathHQPage6.
    /// </summary>
    GameObject[] Pages(string _name, int _count)
    {
        GameObject[] _pages = new GameObject[_count];
        for (int i = 0; i < _count; i++)
        {
            _pages[i] = UIImage(_name + (i + 1), new Sprite(_name + (i + 1))).gameObject;
            _pages[i].SetActive(false);
        }
        return _pages;
    }
}
