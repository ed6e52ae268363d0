/*
 * Plays levels through key presses and reads the result from the rendered screen: map rows are
 * lines that begin with '#', fuel is the number on the line after the last map row, and the track
 * is the word after "(music) ". Some tests reach into GameControl and GridManager to add ghosts,
 * move a car or close a gate directly, then let frames run so the game reacts.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Harness;
using static UnityEngine.KeyCode;

public class PlayTests : GameTest
{
    /// <summary>
    /// The route that wins level 1 with gold, as the gold test asserts.
    /// </summary>
    static readonly KeyCode[] Level1Gold = { W, W, D, D, D, D, D, D, D, W, S, S, S, A, A, A, A, A, A, A, S };

    static string[] MapRows(string _screen) => _screen.Split('\n').Where(_line => _line.StartsWith("#")).ToArray();

    /// <summary>The map's character at tile (x, y), y counted from the bottom row.</summary>
    static char Cell(string _screen, int x, int y)
    {
        // Rows come top first, so y counts back from the last row; with eight rows, y 0 reads the
        // last row and y 7 the first.
        string[] _rows = MapRows(_screen);
        return _rows[_rows.Length - 1 - y][x];
    }

    /// <summary>
    /// The number may be negative, and the result is empty when nothing matches.
    /// </summary>
    static string Fuel(string _screen) => Regex.Match(_screen, @"#\n(-?\d+)\n").Groups[1].Value;
    static string Track(string _screen) => Regex.Match(_screen, @"\(music\) (\w+)").Groups[1].Value;
    /// <summary>
    /// The grid position of the tile that holds the object's GridObject.
    /// </summary>
    static Vector2Int At(Component _object) => _object.GetComponent<GridObject>().ParentTile.GridPos;
    static Player Bus => GameObject.Find("Player(Clone)").GetComponent<Player>();

    [Fact]
    public void ConfirmOnALevelBuildsItsGridStartsATrackAndShowsTheFuel()
    {
        string _screen = StartLevel(1);
        string[] _rows = MapRows(_screen);
        Assert.Equal("#┌──────┐#", _rows[2]);
        Assert.Matches(@"^#>.*│#$", _rows[3]);
        Assert.Equal("#└──────┘#", _rows[4]);
        // The ghost starts at (1, 5) and the bus at (8, 1); level 1 starts with 20 fuel.
        Assert.Equal('G', Cell(_screen, 1, 5));
        Assert.Equal('B', Cell(_screen, 8, 1));
        Assert.Equal("20", Fuel(_screen));
        Assert.StartsWith("GameplayMusic", Track(_screen));
        Assert.True(GridManager.Init.GridTiles[8, 5].IsHeaven, "a pure yellow pixel makes a heaven tile");

        string _gates = "";
        // The gate cells are sampled at 0, 0.5, 1.0 and 1.5 seconds; over those samples the two
        // gates together show exactly A, K, a and k.
        for (int i = 0; i < 4; i++, Engine.Run(0.5f))
            _gates += Cell(Show(), 8, 5).ToString() + Cell(Show(), 1, 1);
        Assert.Equal("AKak", string.Concat(_gates.Distinct().OrderBy(_c => _c)));
    }

    [Fact]
    public void TheArrowsDriveTheBusEachMoveCostsFuelAndAGhostBoardsWithItsCard()
    {
        StartLevel(1);
        string _screen = Press(W);
        Assert.Equal('^', Cell(_screen, 1, 4));
        Assert.Equal("19", Fuel(_screen));
        // A only turns the bus here: it stays on the same cell and the fuel is unchanged.
        _screen = Press(A);
        Assert.Equal('<', Cell(_screen, 1, 4));
        Assert.Equal("19", Fuel(_screen));

        _screen = Press(W);
        Assert.Equal('H', Cell(_screen, 1, 5));
        Assert.Equal("19", Fuel(_screen));
        // Seat 0 holds a good ghost (1), and no fuel was spent.
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, GameControl.Init.BusSeats);
        // The card shows a goodness bar of six to eight '#' and at most two '-', then name,
        // occupation and cause of death.
        Assert.Matches(@"\[GoodGhost\] \[GoodGhost\] \[Goodness #{6,8}-{0,2}\] Goodness:\n\nName:\n\w.+\n\nOccupation:\n.+\n\nCause of Death:\n.+", _screen);
    }

    [Fact]
    public void AGateTakesEveryRiderAndClosesAndABadRiderAtHeavenIsAWrongDropOff()
    {
        StartLevel(1);
        Press(W, W, S, S, D, D, D, D, D, D, D, S);
        // The good rider takes the front seat and the bad rider (2) the last seat.
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 2 }, GameControl.Init.BusSeats);

        string _screen = Press(W, W, W);
        // The heaven gate at (8, 5) closes and every seat empties; carrying the bad rider there
        // gives the plain win screen.
        Assert.Equal('_', Cell(_screen, 8, 5));
        Assert.Equal(new int[6], GameControl.Init.BusSeats);
        Assert.Contains("[WinScreen]", _screen);
        Assert.DoesNotContain("[WinScreenGold]", _screen);
        Assert.StartsWith("1,", Save().LevelProgress);
    }

    [Fact]
    public void AGoldWinSavesTheProgressAnyKeyReturnsAndALesserWinNeverLowersIt()
    {
        StartLevel(1);
        string _screen = Press(Level1Gold);
        // This route ends at the gate at (1, 1), which closes, and gives the gold win and 2 in the
        // save.
        Assert.Equal('_', Cell(_screen, 1, 1));
        Assert.Contains("[WinScreen] [WinScreenGold]", _screen);
        Assert.StartsWith("2,", Save().LevelProgress);
        Engine.Run(0.5f);
        Assert.Contains("[WinScreenGold] [Keyboard]", Show());
        Assert.Contains("[GoldFrame] 1: First Fare", Press(Return));

        // Space on the map restarts level 1, which is then won by the plain route; the save keeps
        // the higher 2.
        Press(Space);
        Press(W, W, S, S, D, D, D, D, D, D, D, S, W, W, W);
        Assert.DoesNotContain("[WinScreenGold]", Show());
        Assert.StartsWith("2,", Save().LevelProgress);
        Engine.Run(0.5f);
        Assert.Contains("[GoldFrame] 1: First Fare", Press(Escape));
    }

    [Fact]
    public void CarsStepWithEachMoveOfTheBusAndTurnAtAWall()
    {
        StartLevel(2);
        Car _across = GameControl.Init.CarList.Single(_car => _car.Horizontal);
        Car _upDown = GameControl.Init.CarList.Single(_car => !_car.Horizontal);
        // The level 2 cars start with the horizontal one at (2, 5) and the vertical one at (8, 3).
        Assert.Equal((new Vector2Int(2, 5), new Vector2Int(8, 3)), (At(_across), At(_upDown)));

        string _screen = Press(W);
        Assert.Equal((new Vector2Int(3, 5), new Vector2Int(8, 2)), (At(_across), At(_upDown)));
        Assert.Equal('C', Cell(_screen, 8, 2));
        // A turn without a move does not step the cars.
        Press(A);
        Assert.Equal((new Vector2Int(3, 5), new Vector2Int(8, 2)), (At(_across), At(_upDown)));

        Press(W);
        // The vertical car stays at (8, 2) and its sprite faces up: it has met the wall and
        // turned.
        Assert.Equal((new Vector2Int(4, 5), new Vector2Int(8, 2)), (At(_across), At(_upDown)));
        Assert.Equal("CarUp", _upDown.CarSprite.sprite.name);
        Press(D);
        Assert.Equal((new Vector2Int(5, 5), new Vector2Int(8, 3)), (At(_across), At(_upDown)));
    }

    [Fact]
    public void ACarInTheBussWayIsPushedOnOneTile()
    {
        StartLevel(2);
        Press(W, W);
        Car _across = GameControl.Init.CarList.Single(_car => _car.Horizontal);
        // The car is put directly on the tile in front of the bus.
        GridManager.Init.MoveObject(_across.GetComponent<GridObject>(), new Vector2Int(2, 5));

        Press(D);
        // The bus takes (2, 5) and the car is pushed one tile on, to (3, 5).
        Assert.Equal(new Vector2Int(2, 5), At(Bus));
        Assert.Equal(new Vector2Int(3, 5), At(_across));
    }

    [Fact]
    public void AFragileRoadBreaksOnceTheBusLeavesItAndCannotBeDrivenAgain()
    {
        StartLevel(2);
        string _screen = Press(W, W, D, D, D, D, S);
        Assert.Equal('v', Cell(_screen, 5, 4));
        Assert.Equal('=', Cell(_screen, 5, 3));

        // Leaving the fragile road breaks it ('%') with the BreakRoad sound; the fuel reads 30.
        _screen = Press(S);
        Assert.Equal('%', Cell(_screen, 5, 4));
        Assert.Contains("BreakRoad", _screen);
        Assert.Equal("30", Fuel(_screen));
        // Driving back is refused: the bus stays at (5, 3) and no fuel is spent.
        _screen = Press(W);
        Assert.Equal(new Vector2Int(5, 3), At(Bus));
        Assert.Equal("30", Fuel(_screen));
    }

    [Fact]
    public void AGasCanFillsTheFuelBackUp()
    {
        StartLevel(3);
        string _screen = Press(S, S, D, D, D, D);
        // Six moves from level 3's starting 14 leave 8, with the gas can at (6, 2).
        Assert.Equal("8", Fuel(_screen));
        Assert.Equal('F', Cell(_screen, 6, 2));

        _screen = Press(D);
        // Driving onto it restores the fuel to 14, the level's starting amount.
        Assert.Equal("14", Fuel(_screen));
        Assert.Equal('>', Cell(_screen, 6, 2));
        Assert.Contains("GasPickup", _screen);
    }

    [Fact]
    public void SpendingTheFuelBelowZeroLosesSpaceRetriesWithTheSameTrackAndEscapeReturns()
    {
        string _track = Track(StartLevel(3));
        void SpendAll()
        {
            // Seven rounds of W and S are fourteen moves, taking 14 fuel to 0; one more move goes
            // below zero and loses.
            for (int i = 0; i < 7; i++)
                Press(W, S);
            Assert.Equal("0", Fuel(Show()));
            Assert.Contains("[LoseScreen]\n", Press(W));
            Engine.Run(0.5f);
            Assert.Contains("[LoseScreen] [Keyboard]", Show());
        }

        SpendAll();
        // A key other than Space or Escape leaves the lose screen up.
        Assert.Contains("[LoseScreen]", Press(D));
        string _screen = Press(Space);
        Assert.DoesNotContain("[LoseScreen]", _screen);
        // The retry restores the fuel and keeps the track that was playing.
        Assert.Equal("14", Fuel(_screen));
        Assert.Equal(_track, Track(_screen));

        SpendAll();
        _screen = Press(Escape);
        Assert.Contains("[BusCursor] 3: Running on Fumes", _screen);
        Assert.Empty(MapRows(_screen));
        // Losing and leaving saves no progress.
        Assert.Equal(Progress(0, 0), Save().LevelProgress);
    }

    [Fact]
    public void ClosingTheLastGateWithAGhostStillOutLoses()
    {
        StartLevel(1);
        GridTile[,] _tiles = GridManager.Init.GridTiles;
        GameControl.Init.AddGhost(Ghost.GhostType.Good);
        _tiles[8, 5].CloseGate();
        Engine.Run(0.3f);
        // Closing only the first gate does not end the level.
        Assert.DoesNotContain("[LoseScreen]", Show());

        GameControl.Init.AddGhost(Ghost.GhostType.Bad);
        _tiles[1, 1].CloseGate();
        Engine.Run(0.3f);
        // Once both gates are closed with a rider still aboard, the lose screen appears.
        Assert.Contains("[LoseScreen]", Show());
    }

    [Fact]
    public void DuringPlaySpaceRestartsTheLevelAndEscapeLeavesWithoutSavingProgress()
    {
        string _track = Track(StartLevel(1));
        Press(W, W);
        string _screen = Press(Space);
        // The restart puts the ghost, the bus, the fuel and the seats back to their starting state
        // and keeps the track.
        Assert.Equal('G', Cell(_screen, 1, 5));
        Assert.Equal('>', Cell(_screen, 1, 3));
        Assert.Equal("20", Fuel(_screen));
        Assert.Equal(_track, Track(_screen));
        Assert.Equal(new int[6], GameControl.Init.BusSeats);

        Press(W, W, D, D, D, D, D, D, D, W);
        _screen = Press(Escape);
        Assert.Contains("[BusCursor] 1: First Fare", _screen);
        Assert.Empty(MapRows(_screen));
        // Escape leaves a level that was not won without saving progress for it.
        Assert.Equal(Progress(0, 0), Save().LevelProgress);
    }

    [Fact]
    public void GoodRidersSitAtTheFrontBadAtTheBackAndAFullBusLeavesTheGhost()
    {
        StartLevel(2);
        GameControl _control = GameControl.Init;
        _control.AddGhost(Ghost.GhostType.Good);
        _control.AddGhost(Ghost.GhostType.Bad);
        _control.AddGhost(Ghost.GhostType.Good);
        // Good riders fill from the front and bad riders from the back: [1, 1, 0, 0, 0, 2].
        Assert.Equal(new[] { 1, 1, 0, 0, 0, 2 }, _control.BusSeats);
        for (int i = 0; i < 3; i++)
            Assert.True(_control.AddGhost(Ghost.GhostType.Neutral));
        Assert.Equal(3, _control.BusSeats.Count(_seat => _seat == 3));
        Assert.False(_control.AddGhost(Ghost.GhostType.Good));

        string _screen = Press(W, W, W);
        // With every seat full, the ghost at (1, 6) stays on the map as 'N' and the ghost list
        // keeps three entries.
        Assert.Equal('N', Cell(_screen, 1, 6));
        Assert.Equal(3, _control.GhostList.Count);
        Assert.Equal(new[] { true, true }, _control.ResetBusSeats());
    }
}
