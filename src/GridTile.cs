/*
 * One cell of the level grid, which chooses its own look and spawns its own content. Level setup
 * flags the tile through the Set and Spawn methods. Start then picks a sprite from the tile's
 * position, its road neighbours, or its building, gate or filler role, and spawns any flagged
 * ghost, car or gas can through GridManager. Road tiles work out exits from neighbouring road
 * tiles, and fragile roads break into a stored sprite and make neighbours recompute their exits.
 * Gate tiles animate until the bus closes them, which empties the bus seats and can end the game.
 */
using System.Collections;
using UnityEngine;

public class GridTile : MonoBehaviour
{
    // ———————————————— GHOST SPAWN DATA ————————————————
    private bool SpawnGoodGhost = false;
    /// <summary>
    /// The ghost and car flags are read only in Start, so they must be set before this tile's Start
    /// runs; each flag that is set makes its own SpawnObject call at this position.
    /// </summary>
    private bool SpawnBadGhost = false;
    private bool SpawnNeutralGhost = false;
    private bool SpawnHorizontalCar = false;
    private bool SpawnVerticalCar = false;
    // ———————————————— ————————————————

    // ———————————————— ROAD VARIABLES ————————————————
    public SpriteRenderer TileSprite;
    /// <summary>
    /// Recorded by SetSprite whenever a road layout supplies a broken variant; BreakRoad swaps to
    /// it.
    /// </summary>
    private Sprite BrokenRoadSprite;
    /// <summary>
    /// Holds the looping gate animation so CloseGate can stop it before playing the closing frames.
    /// </summary>
    private Coroutine GateAnimation;
    // ———————————————— ————————————————

    [HideInInspector]
    public Exits TileExits;

    public Vector2Int GridPos { get; private set; }
    /// <summary>
    /// Start reads this right after SpawnObject to configure the ghost or car it just spawned.
    /// </summary>
    public GridObject ChildObj { get; private set; }

    public bool IsRoad { get; private set; }
    public bool IsFragile { get; private set; }
    public bool IsBuilding { get; private set; }
    public bool IsHeck { get; private set; }
    public bool IsHeaven { get; private set; }
    /// <summary>
    /// Stays true while a can sits on the tile; Player reads it to refuel, and RemoveGasCan clears
    /// it.
    /// </summary>
    public bool SpawnGasCan { get; private set; }

    public void SetGridPos(Vector2Int _pos)
    {
        GridPos = _pos; 
    }

    public void SetChildObj(GridObject _obj)
    {
        ChildObj = _obj;
    }

    private void Start()
    {
        // The four corners are tested before the edges because a corner also passes an edge test.
        // Border tests come before the road and building tests, so a border cell always gets a
        // border sprite. Example: with GridSize 8×6, (7,5) gets a corner at 270 and (7,2) an east
        // edge at 270.
        if (GridPos == Vector2.zero)
        {
            SetSprite(RandomSprite(GridSprites.Init.Corner), 90);
        }
        else if (GridPos == new Vector2(0, GridManager.Init.GridSize.y -1))
        {
            SetSprite(RandomSprite(GridSprites.Init.Corner), 0);
        }
        else if (GridPos == new Vector2(GridManager.Init.GridSize.x - 1, 0))
        {
            SetSprite(RandomSprite(GridSprites.Init.Corner), 180);
        }
        else if (GridPos == new Vector2(GridManager.Init.GridSize.x - 1, GridManager.Init.GridSize.y - 1))
        {
            SetSprite(RandomSprite(GridSprites.Init.Corner), 270);
        }
        else if (GridPos.x == 0)
        {
            SetSprite(RandomSprite(GridSprites.Init.Edge), 90);
        }
        else if (GridPos.y == 0)
        {
            SetSprite(RandomSprite(GridSprites.Init.Edge), 180);
        }
        else if (GridPos.x == GridManager.Init.GridSize.x - 1)
        {
            SetSprite(RandomSprite(GridSprites.Init.Edge), 270);
        }
        else if (GridPos.y == GridManager.Init.GridSize.y - 1)
        {
            SetSprite(RandomSprite(GridSprites.Init.Edge), 0);
        }
        else if (IsRoad)
        {
            // Exits come from neighbours' IsRoad flags, so every road flag must be set before any
            // tile's Start runs.
            FindExits();
            // Tests run from most exits to fewest, because a tile with three exits also passes
            // every two-exit test. Example: North, East and West together give RoadThree at 0
            // degrees, never the curve at 0.
            if (TileExits.North && TileExits.East && TileExits.South && TileExits.West)
            {
                // The fragile flag picks the sprite set, and the third argument stores the
                // matching broken sprite for BreakRoad.
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadFour : GridSprites.Init.RoadFour, 0, GridSprites.Init.BrokenRoadFour);
            }
            else if (TileExits.North && TileExits.East && TileExits.South)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadThree : GridSprites.Init.RoadThree, 270, GridSprites.Init.BrokenRoadThree);
            }
            else if (TileExits.North && TileExits.East && TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadThree : GridSprites.Init.RoadThree, 0, GridSprites.Init.BrokenRoadThree);
            }
            else if (TileExits.North && TileExits.South && TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadThree : GridSprites.Init.RoadThree, 90, GridSprites.Init.BrokenRoadThree);
            }
            else if (TileExits.East && TileExits.South && TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadThree : GridSprites.Init.RoadThree, 180, GridSprites.Init.BrokenRoadThree);
            }
            else if (TileExits.North && TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadCurve : GridSprites.Init.RoadCurve, 0, GridSprites.Init.BrokenRoadCurve);
            }
            else if (TileExits.West && TileExits.South)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadCurve : GridSprites.Init.RoadCurve, 90, GridSprites.Init.BrokenRoadCurve);
            }
            else if (TileExits.South && TileExits.East)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadCurve : GridSprites.Init.RoadCurve, 180, GridSprites.Init.BrokenRoadCurve);
            }
            else if (TileExits.East && TileExits.North)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadCurve : GridSprites.Init.RoadCurve, 270, GridSprites.Init.BrokenRoadCurve);
            }
            else if (TileExits.East && TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadStraight : GridSprites.Init.RoadStraight, 0, GridSprites.Init.BrokenRoadStraight);
            }
            else if (TileExits.North && TileExits.South)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadStraight : GridSprites.Init.RoadStraight, 90, GridSprites.Init.BrokenRoadStraight);
            }
            else if (TileExits.West)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadOne : GridSprites.Init.RoadOne, 0, GridSprites.Init.BrokenRoadOne);
            }
            else if (TileExits.South)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadOne : GridSprites.Init.RoadOne, 90, GridSprites.Init.BrokenRoadOne);
            }
            else if (TileExits.East)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadOne : GridSprites.Init.RoadOne, 180, GridSprites.Init.BrokenRoadOne);
            }
            else if (TileExits.North)
            {
                SetSprite(IsFragile ? GridSprites.Init.FragileRoadOne : GridSprites.Init.RoadOne, 270, GridSprites.Init.BrokenRoadOne);
            }
            else
            {
                // An isolated road supplies no broken variant, so BrokenRoadSprite stays unset.
                SetSprite(GridSprites.Init.RoadZero);
            }
        }
        else if (IsBuilding)
        {
            // The exclusive upper bound lets any index of Buildings be picked.
            SetSprite(GridSprites.Init.Buildings[Random.Range(0, GridSprites.Init.Buildings.Length)], 0);
        }
        else if (IsHeck)
        {
            GateAnimation = StartCoroutine(AnimateTile(GridSprites.Init.Heck));
        }
        else if (IsHeaven)
        {
            GateAnimation = StartCoroutine(AnimateTile(GridSprites.Init.Heaven));
        }
        else if (Random.Range(0, 3) == 0)
        {
            SetSprite(RandomSprite(GridSprites.Init.Filler), 0);
        }

        if (SpawnGoodGhost)
        {
            GridManager.Init.SpawnObject(GridManager.Init.GhostObj, GridPos);
            // Setting the alignment here works only because SpawnObject has just made the new
            // ghost this tile's ChildObj.
            ChildObj.GetComponent<Ghost>().GhostAlignment = Ghost.GhostType.Good;
        }

        if (SpawnBadGhost)
        {
            GridManager.Init.SpawnObject(GridManager.Init.GhostObj, GridPos);
            ChildObj.GetComponent<Ghost>().GhostAlignment = Ghost.GhostType.Bad;
        }

        if (SpawnNeutralGhost)
        {
            GridManager.Init.SpawnObject(GridManager.Init.GhostObj, GridPos);
            ChildObj.GetComponent<Ghost>().GhostAlignment = Ghost.GhostType.Neutral;
        }

        if (SpawnHorizontalCar)
        {
            GridManager.Init.SpawnObject(GridManager.Init.Car, GridPos);
            ChildObj.GetComponent<Car>().Horizontal = true;
        }

        if (SpawnVerticalCar)
        {
            GridManager.Init.SpawnObject(GridManager.Init.Car, GridPos);
            ChildObj.GetComponent<Car>().Horizontal = false;
        }

        if (SpawnGasCan)
        {
            // The can is not configured, and SpawnGasCan stays true so Player can detect it.
            GridManager.Init.SpawnObject(GridManager.Init.GasCan, GridPos);
        }
    }

    /// <summary>
    /// Only records the request; the ghost itself appears in Start. A value outside the three cases
    /// changes nothing.
    /// </summary>
    public void SpawnGhost(Ghost.GhostType _ghostType)
    {
        switch (_ghostType)
        {
            case Ghost.GhostType.Good:
                SpawnGoodGhost = true;
                break;
            case Ghost.GhostType.Bad:
                SpawnBadGhost = true;
                break;
            case Ghost.GhostType.Neutral:
                SpawnNeutralGhost = true;
                break;
        }
    }

    #region Gas Can

    public void SpawnGas()
    {
        SpawnGasCan = true;
    }

    /// <summary>
    /// Clears the flag and destroys whatever ChildObj holds. Player calls this before moving onto
    /// the tile, while the can is still the child.
    /// </summary>
    public void RemoveGasCan()
    {
        SpawnGasCan = false;
        GridManager.Init.DestroyObject(ChildObj);
    }

    #endregion

    /// <summary>
    /// Like SpawnGhost, only records the request for Start.
    /// </summary>
    public void SpawnCar(bool _moveHorizontal)
    {
        if(_moveHorizontal)
        {
            SpawnHorizontalCar = true;
        }
        else
        {
            SpawnVerticalCar = true;
        }
    }

    #region ROAD TILE

    public void SetRoad(bool _road)
    {
        IsRoad = _road;
    }

    public void SetFragile(bool _fragile)
    {
        IsFragile = _fragile;
    }

    public void SetBuilding(bool _building)
    {
        IsBuilding = _building;
    }

    /// <summary>
    /// Every call registers this tile with GameControl as a node; CloseGate removes it again.
    /// </summary>
    public void SetHeck(bool _heck)
    {
        GameControl.Init.AddNode(this);
        IsHeck = _heck;
    }

    public void SetHeaven(bool _heaven)
    {
        GameControl.Init.AddNode(this);
        IsHeaven = _heaven;
    }

    /// <summary>
    /// Each exit is true only if that neighbour is inside the grid and is a road. The bounds test
    /// comes first so the array index is never out of range. Example: at (3,0) South is false
    /// without reading row -1, and North looks at (3,1).
    /// </summary>
    private void FindExits()
    {
        if ((GridPos.y > 0) && GridManager.Init.GridTiles[GridPos.x, GridPos.y - 1].IsRoad)
        {
            TileExits.South = true;
        }
        else
        {
            TileExits.South = false;
        }

        if ((GridPos.y < GridManager.Init.GridSize.y - 1) && GridManager.Init.GridTiles[GridPos.x, GridPos.y + 1].IsRoad)
        {
            TileExits.North = true;
        }
        else
        {
            TileExits.North = false;
        }

        if ((GridPos.x > 0) && GridManager.Init.GridTiles[GridPos.x - 1, GridPos.y].IsRoad)
        {
            TileExits.West = true;
        }
        else
        {
            TileExits.West = false;
        }

        if ((GridPos.x < GridManager.Init.GridSize.x - 1) && GridManager.Init.GridTiles[GridPos.x + 1, GridPos.y].IsRoad)
        {
            TileExits.East = true;
        }
        else
        {
            TileExits.East = false;
        }
    }

    /// <summary>
    /// Non-fragile tiles ignore this call. Player calls it on the tile the bus leaves.
    /// </summary>
    public void BreakRoad()
    {
        if (IsFragile)
        {
            Audio.Init.PlaySound(Audio.Init.BreakRoad);

            // Keeps the current rotation by reading it back from the transform. Passing null as
            // the third argument leaves BrokenRoadSprite unchanged.
            SetSprite(BrokenRoadSprite, (int)TileSprite.transform.eulerAngles.z, null);
            IsRoad = false;

            // This tile's own exits are not recomputed, so they still name the neighbouring roads
            // that had an exit toward it. Each such neighbour reruns FindExits, sees IsRoad false
            // here and drops that exit.
            if (TileExits.West)
            {
                GridManager.Init.GridTiles[GridPos.x - 1, GridPos.y].FindExits();
            }

            if (TileExits.East)
            {
                GridManager.Init.GridTiles[GridPos.x + 1, GridPos.y].FindExits();
            }

            if (TileExits.North)
            {
                GridManager.Init.GridTiles[GridPos.x, GridPos.y + 1].FindExits();
            }

            if (TileExits.South)
            {
                GridManager.Init.GridTiles[GridPos.x, GridPos.y - 1].FindExits();
            }
        }
    }

    #endregion

    #region BUILDINGS AND GATES

    /// <summary>
    /// Acts only if the child object has a Ghost. An unrevealed ghost is revealed on the first
    /// contact, and a revealed one is collected.
    /// </summary>
    public void CollectGhost()
    {
        if (ChildObj && ChildObj.GetComponent<Ghost>())
        {
            Ghost _ghost = ChildObj.GetComponent<Ghost>();

            if (_ghost.IsRevealed)
            {
                _ghost.CollectGhost();
            }
            else
            {
                _ghost.RevealGhost();
            }
        }
    }

    public void CloseGate()
    {
        // The looping animation is stopped first; otherwise it would keep overwriting the closing
        // frames.
        StopCoroutine(GateAnimation);

        // The returned seat flags are checked per gate: a true at index 1 for Heaven, or at index
        // 0 for Heck, sets StateGameEnd.WrongDropoff.
        bool[] _dropOffs = GameControl.Init.ResetBusSeats();

        GameControl.Init.RemoveNode(this);
        SpiritCard.Init.ClearText();

        if (IsHeaven)
        {
            Audio.Init.PlaySound(Audio.Init.DeliverHeaven);

            if (_dropOffs[1])
            {
                StateGameEnd.WrongDropoff = true;
            }

            StartCoroutine(AnimateTileOnce(GridSprites.Init.HeavenClose));
            // Clearing the flag stops Player's ActivateAdjacentTile from closing this gate again.
            IsHeaven = false;
        }

        if (IsHeck)
        {
            Audio.Init.PlaySound(Audio.Init.DeliverHeck);

            if (_dropOffs[0])
            {
                StateGameEnd.WrongDropoff = true;
            }

            StartCoroutine(AnimateTileOnce(GridSprites.Init.HeckClose));
            IsHeck = false;
        }

        // Runs after RemoveNode, so the count already excludes this gate. One check needs
        // GhostList.Count above 0 and the other needs exactly 0, so at most one of lose and win
        // fires.
        if (GameControl.Init.NodeList.Count == 0 && GameControl.Init.GhostList.Count > 0)
        {
            GameControl.LoseGame();
        }

        if (GameControl.Init.GhostList.Count == 0)
        {
            GameControl.WinGame();
        }
    }

    #endregion

    #region TILE SPRITES

    /// <summary>
    /// The rotation is set absolutely about z. The broken sprite is replaced only when one is
    /// given, so animation calls that pass none keep it.
    /// </summary>
    private void SetSprite(Sprite _sprite, int _rotation = 0, Sprite _brokenRoad = null)
    {
        TileSprite.sprite = _sprite;
        TileSprite.transform.eulerAngles = new Vector3(0, 0, _rotation);

        if(_brokenRoad)
        {
            BrokenRoadSprite = _brokenRoad;
        }
    }

    /// <summary>
    /// The exclusive upper bound lets every element be chosen; an empty array would throw.
    /// </summary>
    private Sprite RandomSprite(Sprite[] _sprite)
    {
        return _sprite[Random.Range(0, _sprite.Length)];
    }

    #endregion

    #region SPRITE ANIMATION

    /// <summary>
    /// Loops forever at 0.5 s per frame, and each frame resets the rotation to 0.
    /// </summary>
    private IEnumerator AnimateTile(Sprite[] _sprite)
    {
        int _spriteCount = 0;

        while (true)
        {
            SetSprite(_sprite[_spriteCount]);
            // The pre-increment is stored and then wrapped, so three frames play 0, 1, 2, 0, 1 and
            // so on.
            _spriteCount = (++_spriteCount) % _sprite.Length;

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Plays each frame once at 0.25 s and leaves the last frame showing.
    /// </summary>
    private IEnumerator AnimateTileOnce(Sprite[] _sprite)
    {
        for (int _spriteCount = 0; _spriteCount < _sprite.Length; _spriteCount++)
        {
            SetSprite(_sprite[_spriteCount]);

            yield return new WaitForSeconds(0.25f);
        }
    }

    #endregion
}
