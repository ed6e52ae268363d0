/*
 * Builds a level's tile grid from the pixels of its level image, one GridTile per pixel, and
 * places the player, cars, ghosts and gas cans by pixel colour. Tiles sit under TilePool. Spawned
 * objects sit under ObjectPool, which is a child of TilePool, so they move with the centred grid.
 * MoveObject allows one object per tile through each tile's ChildObj, and ClearGrid resets
 * GameControl's lists and destroys both sets.
 */
using UnityEngine;

public class GridManager : MonoBehaviour
{
    public static GridManager Init;
    public Vector2Int GridSize { get; private set; }
    public GridTile[,] GridTiles { get; private set; }

    public GridTile GridTile;
    public GridObject Player;
    public GridObject GhostObj;
    public GridObject Car;
    public GridObject GasCan;

    public Transform TilePool { get; private set; }
    public Transform ObjectPool { get; private set; }

    private void Awake()
    {
        Init = this;
        // ObjectPool is parented under TilePool, so ClearGrid must skip it when it destroys tile
        // children.
        TilePool = new GameObject("TilePool").transform;
        TilePool.parent = transform;
        ObjectPool = new GameObject("ObjectPool").transform;
        ObjectPool.parent = TilePool;
    }

    /// <summary>
    /// Registers the level with GameControl, then visits every pixel, using its x and y as the
    /// tile's grid and local position. The colour checks are not exclusive, so one pixel can match
    /// several. Pure white matches only the road check, while (1, 1, 0.5) matches only the
    /// SpawnCar(false) check.
    /// </summary>
    public void GenerateGrid(LevelData _levelData)
    {
        GameControl.Init.SetCurrentLevel(_levelData);

        GridSize = new Vector2Int(_levelData.LevelImage.width, _levelData.LevelImage.height);
        GridTiles = new GridTile[GridSize.x, GridSize.y];

        for (int x = 0; x < GridSize.x; x++)
        {
            for (int y = 0; y < GridSize.y; y++)
            {
                GridTile _tempTile = Instantiate(GridTile, transform);
                _tempTile.name = string.Format("GridTile_{0}-{1}", x, y);
                _tempTile.SetGridPos(new Vector2Int(x, y));
                _tempTile.transform.parent = TilePool;
                _tempTile.transform.localPosition = new Vector3(x, y, 0);

                Color _tempColor = _levelData.LevelImage.GetPixel(x, y);
                if (_tempColor == Color.white)
                    _tempTile.SetRoad(true);
                if (_tempColor == Color.red)
                    _tempTile.SetHeck(true);
                // Unity's Color.yellow is (1, 0.92, 0.016), so this exact value differs from it.
                if (_tempColor == new Color(1, 1, 0))
                    _tempTile.SetHeaven(true);
                if (_tempColor == Color.magenta)
                {
                    _tempTile.SetBuilding(true);
                    _tempTile.SpawnGhost(Ghost.GhostType.Bad);
                }
                if (_tempColor == Color.green)
                {
                    _tempTile.SetBuilding(true);
                    _tempTile.SpawnGhost(Ghost.GhostType.Good);
                }
                if (_tempColor == Color.blue)
                {
                    _tempTile.SetRoad(true);
                    // The player is placed with MoveToTile only, not MoveObject, so this tile's
                    // ChildObj is not set for it.
                    GridObject _tempObj = Instantiate(Player, transform);
                    _tempObj.transform.parent = ObjectPool;
                    _tempObj.MoveToTile(_tempTile);
                }
                if (_tempColor == Color.cyan)
                {
                    _tempTile.SetRoad(true);
                    _tempTile.SpawnCar(true);
                }
                // Yellow with partial blue spawns a car with false; pure cyan above spawns one
                // with true.
                if (_tempColor.r == 1 && _tempColor.g == 1 && _tempColor.b > 0 && _tempColor.b < 1)
                {
                    _tempTile.SetRoad(true);
                    _tempTile.SpawnCar(false);
                }

                // Fragile Road colors are 0-1 for r, g and b
                if (_tempColor.r > 0 && _tempColor.r < 1
                    && _tempColor.g > 0 && _tempColor.g < 1
                    && _tempColor.b > 0 && _tempColor.b < 1)
                {
                    _tempTile.SetRoad(true);
                    _tempTile.SetFragile(true);
                }

                // Gas can colors are 0-1 for r, 1 for g and b
                if (_tempColor.r > 0 && _tempColor.r < 1
                    && _tempColor.g == 1
                    && _tempColor.b == 1)
                {
                    _tempTile.SetRoad(true);
                    _tempTile.SpawnGas();
                }

                // Neutral spirit colors are 1 for r, 0-1 for g, 1 for b
                if (_tempColor.r == 1
                    && _tempColor.g > 0 && _tempColor.g < 1
                    && _tempColor.b == 1)
                {
                    _tempTile.SetBuilding(true);
                    _tempTile.SpawnGhost(Ghost.GhostType.Neutral);
                }

                GridTiles[x, y] = _tempTile;
            }
        }

        // Offset grid to center on screen
        TilePool.localPosition = new Vector3(-GridSize.x / 2f + 0.5f, -GridSize.y / 2f + 0.5f, 0);
        // Offset grid for show
        transform.position = new Vector3(-1.9f, 0, 0);
    }

    /// <summary>
    /// GameControl's lists and bus seats are reset first. Destroy takes effect at the end of the
    /// frame, so the objects remain until then.
    /// </summary>
    public void ClearGrid()
    {
        GridTiles = null;
        GameControl.Init.ClearGhosts();
        GameControl.Init.ClearNodes();
        GameControl.Init.ClearCars();
        GameControl.Init.ResetBusSeats();

        foreach (Transform _tran in ObjectPool)  { Destroy(_tran.gameObject); }
        foreach (Transform _tran in TilePool)
        {
            // ObjectPool is kept so later spawns still have a parent.
            if (_tran != ObjectPool)
                Destroy(_tran.gameObject);
        }
    }

    /// <summary>
    /// Copies the prefab under ObjectPool and seats it with MoveObject. If the target tile is
    /// occupied, the copy is left with no parent tile.
    /// </summary>
    public void SpawnObject(GridObject _object, Vector2Int _gridPos)
    {
        GridObject _newObject = Instantiate(_object, transform);
        _newObject.transform.parent = ObjectPool;
        MoveObject(_newObject, _gridPos);
    }

    /// <summary>
    /// Clamps the target into the grid, so (-1, 7) on a 5x5 grid becomes (0, 4). The move succeeds
    /// only if that tile is empty and is not the object's current tile. MoveToTile frees the old
    /// tile before the new one records the object.
    /// </summary>
    public bool MoveObject(GridObject _object, Vector2Int _pos)
    {
        _pos = new Vector2Int(Mathf.Clamp(_pos.x, 0, GridSize.x - 1), Mathf.Clamp(_pos.y, 0, GridSize.y - 1));
        GridTile _tile = GridTiles[_pos.x, _pos.y];
        if (!_tile.ChildObj && _object.ParentTile != _tile)
        {
            _object.MoveToTile(_tile);
            _tile.SetChildObj(_object);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the tile's reference first so the tile can accept a new object at once; the object
    /// needs a ParentTile.
    /// </summary>
    public void DestroyObject(GridObject _object)
    {
        _object.ParentTile.SetChildObj(null);
        Destroy(_object.gameObject);
    }
}
