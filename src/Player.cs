/*
 * The bus the player drives on the road grid. Update reads input only while GamePlay is at the
 * front of the state queue. A direction turns the bus sprite; if the current tile has an exit that
 * way the bus moves, otherwise it interacts with the tile it faces. A move breaks the road left
 * behind, picks up gas, nudges a car out of the way, advances GameControl's tick and spends one
 * gas. Gas is shown as the timer, and dropping below zero loses the game.
 */
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour
{
    // ———————————————— UNITY SET VARIABLES ————————————————
    public SpriteRenderer PlayerSprite;
    public AudioClip BusMove;
    public AudioClip GasPickup;
    // ———————————————— ————————————————

    // ———————————————— DEFER VARIABLES ————————————————
    private GridObject GridObject;
    public Sprite BusUp;
    public Sprite BusLeft;
    public Sprite BusDown;
    public Sprite BusRight;
    private int Gas = 0;
    /// <summary>
    /// Captured in Start after SetTimer, so it equals the level's BusTimer.
    /// </summary>
    private int MaxGas = 0;

    // ———————————————— ————————————————
    public TextMesh TimerText;
    public TextMesh TimerTextBackground;
    // ———————————————— ————————————————

    private void Awake()
    {
        GridObject = GetComponent<GridObject>();
    }

    private void OnDestroy()
    {
        // Removes the handler added in Start, so the ended event does not call into this destroyed
        // bus.
        GameEvents.Init.onGameEnded -= ClearTimer;
    }

    private void Start()
    {
        StartCoroutine(AnimatePlayer());
        SetTimer(GameControl.Init.CurrentLevel.BusTimer);
        // Must follow SetTimer, or MaxGas would stay 0.
        MaxGas = Gas;
        GameEvents.Init.onGameEnded += ClearTimer;
    }

    private void Update()
    {
        // In any other state all input, including Confirm, is ignored.
        if (GameStateManager.StateQueue.Peek() == GameStateManager.GameStates.GamePlay)
        {
            // Each direction is tested on its own, so several presses in one frame each run
            // MovePlayer, in the order up, left, down, right.
            if (InputControl.Up())
            {
                MovePlayer("up");
            }

            if (InputControl.Left())
            {
                MovePlayer("left");
            }

            if (InputControl.Down())
            {
                MovePlayer("down");
            }

            if (InputControl.Right())
            {
                MovePlayer("right");
            }

            if (InputControl.Confirm())
            {
                // Enqueuing before Dequeue means the queue never drops to the GamePlay entry's
                // removal without GameEnd already waiting behind it.
                StateGameEnd.LevelReset = true;
                GameStateManager.Enqueue(GameStateManager.GameStates.GameEnd);
                GameStateManager.Dequeue();
            }
        }
    }

    /// <summary>
    /// The sprite turns even when the bus cannot move. A blocked direction interacts with that tile
    /// instead and costs no gas or tick.
    /// </summary>
    private void MovePlayer(string _direction)
    {
        Vector2Int _moveVector = Vector2Int.zero;
        bool _canMove = false;

        switch (_direction)
        {
            case "up":
                _moveVector = GridObject.ParentTile.GridPos + Vector2Int.up;
                PlayerSprite.sprite = BusUp;
                if (GridObject.ParentTile.TileExits.North)
                {
                    _canMove = true;
                }
                else
                {
                    ActivateAdjacentTile(GridObject.ParentTile.GridPos + Vector2Int.up);
                }

                break;
            case "left":
                _moveVector = GridObject.ParentTile.GridPos + Vector2Int.left;
                PlayerSprite.sprite = BusLeft;
                if (GridObject.ParentTile.TileExits.West)
                {
                    _canMove = true;
                }
                else
                {
                    ActivateAdjacentTile(GridObject.ParentTile.GridPos + Vector2Int.left);
                }

                break;
            case "down":
                _moveVector = GridObject.ParentTile.GridPos + Vector2Int.down;
                PlayerSprite.sprite = BusDown;
                if (GridObject.ParentTile.TileExits.South)
                {
                    _canMove = true;
                }
                else
                {
                    ActivateAdjacentTile(GridObject.ParentTile.GridPos + Vector2Int.down);
                }

                break;
            case "right":
                _moveVector = GridObject.ParentTile.GridPos + Vector2Int.right;
                PlayerSprite.sprite = BusRight;
                if (GridObject.ParentTile.TileExits.East)
                {
                    _canMove = true;
                }
                else
                {
                    ActivateAdjacentTile(GridObject.ParentTile.GridPos + Vector2Int.right);
                }

                break;
        }

        if (_canMove)
        {
            // The road behind breaks before the move, so a fragile tile can never be driven on
            // twice.
            GridObject.ParentTile.BreakRoad();

            // The can is collected and destroyed before MoveObject, so the bus moves onto a tile
            // whose can is already gone.
            if (GridManager.Init.GridTiles[_moveVector.x, _moveVector.y].SpawnGasCan)
            {
                Refuel();
                GridManager.Init.GridTiles[_moveVector.x, _moveVector.y].RemoveGasCan();
            }

            // A refused move is retried once. If the target holds a car, a forced InputTick first
            // steps it along or turns it, and it also spends that car's next regular tick.
            if (!GridManager.Init.MoveObject(GridObject, _moveVector))
            {
                GridObject _obj = GridManager.Init.GridTiles[_moveVector.x, _moveVector.y].ChildObj;

                if(_obj && _obj.TryGetComponent(out Car _car))
                {
                    _car.InputTick(true);
                }

                GridManager.Init.MoveObject(GridObject, _moveVector);
            }

            Audio.Init.PlaySound(BusMove);

            // Runs only after a move: GameControl advances its tick, then one gas is spent.
            GameControl.Init.MoveTick();
            InputTick();
        }
    }

    /// <summary>
    /// A building reveals or collects its ghost. Each gate closes only when the bus is not empty.
    /// </summary>
    private void ActivateAdjacentTile(Vector2Int _pos)
    {
        GridTile _tile = GridManager.Init.GridTiles[_pos.x, _pos.y];

        if (_tile.IsBuilding)
        {
            _tile.CollectGhost();
        }

        if (_tile.IsHeaven && !GameControl.Init.IsBusEmpty())
        {
            _tile.CloseGate();
        }

        if (_tile.IsHeck && !GameControl.Init.IsBusEmpty())
        {
            _tile.CloseGate();
        }
    }

    private IEnumerator AnimatePlayer()
    {
        // Starts at rest, the opposite phase from Car's bob.
        bool IsUp = false;

        while (true)
        {
            if (IsUp)
            {
                PlayerSprite.transform.localPosition = Vector3.up * 0.1f;
            }
            else
            {
                PlayerSprite.transform.localPosition = Vector3.zero;
            }

            IsUp = !IsUp;

            yield return new WaitForSeconds(0.5f);
        }
    }

    public void InputTick()
    {
        // Decrements before the test. With BusTimer 5 the display goes 4, 3, 2, 1, 0 over five
        // moves, and a sixth move without fuel reaches -1 and loses.
        --Gas;
        if (Gas < 0)
        {
            GameControl.LoseGame();
        }

        else
        {
            UpdateTimer();
        }
    }

    public void SetTimer(int _time)
    {
        Gas = _time;
        UpdateTimer();
    }

    public void Refuel()
    {
        Audio.Init.PlaySound(GasPickup);
        // Set one above MaxGas because MovePlayer calls InputTick right after refuelling. Example:
        // MaxGas 5 gives 6, which shows as 5 after that move.
        Gas = MaxGas + 1; 
    }

    public void ClearTimer()
    {
        // Subscribed to onGameEnded in Start, so both texts go blank when the game ends.
        TimerText.text = TimerTextBackground.text = "";
    }

    private void UpdateTimer()
    {
        // Both text meshes always show the same number.
        TimerText.text = TimerTextBackground.text = Gas.ToString();
    }
}
