/*
 * A car that drives back and forth along one axis of the grid. Awake registers it with GameControl
 * and caches its GridObject. Start picks its sprite and starts a bobbing loop. Each InputTick
 * tries one step in the current direction through GridManager.MoveObject. A missing exit on the
 * tile, or a move that MoveObject refuses, counts as hitting a wall and reverses the direction and
 * sprite. AlreadyMoved makes a forced move use up the car's next regular tick, unless ResetMove
 * clears it first.
 */
using System.Collections;
using UnityEngine;

public class Car : MonoBehaviour
{
    // ———————————————— UNITY SET VARIABLES ————————————————
    public SpriteRenderer CarSprite;
    // ———————————————— ————————————————

    // ———————————————— DEFER VARIABLES ————————————————
    private GridObject GridObject;
    /// <summary>
    /// GridTile sets this right after spawning the car, before this car's Start reads it to choose
    /// a sprite; it fixes which pair of directions the car uses.
    /// </summary>
    public bool Horizontal;
    /// <summary>
    /// Set by a forced InputTick so that the next InputTick skips its step; that next tick then
    /// clears it again.
    /// </summary>
    private bool AlreadyMoved = false;
    /// <summary>
    /// Both direction flags start false, so a horizontal car first heads right and a vertical car
    /// first heads down.
    /// </summary>
    private bool MovingLeft = false;
    private bool MovingUp = false;
    // ———————————————— ————————————————

    private void Awake()
    {
        GameControl.Init.AddCar(this);
        GridObject = GetComponent<GridObject>();
    }

    private void Start()
    {
        SetSprite();
        StartCoroutine(AnimateCar());
    }

    private IEnumerator AnimateCar()
    {
        // The sprite alternates between a 0.1 unit lift and rest, starting lifted.
        bool IsUp = true;

        while (true)
        {
            if (IsUp)
            {
                CarSprite.transform.localPosition = Vector3.up * 0.1f;
            }
            else
            {
                CarSprite.transform.localPosition = Vector3.zero;
            }

            IsUp = !IsUp;

            // Each position is held 0.5 s, so one full bob takes 1 s.
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void InputTick(bool _forceMove = false)
    {
        // Stays false when the step is skipped, so a skipped tick never flips the car.
        bool _hitWall = false;

        if (!AlreadyMoved)
        {
            if (Horizontal)
            {
                if (MovingLeft)
                {
                    // The tile's exit is checked before asking GridManager, so the car only moves
                    // along road connections; a false from MoveObject is treated the same as a
                    // missing exit.
                    if (GridObject.ParentTile.TileExits.West)
                    {
                        _hitWall = !GridManager.Init.MoveObject(GridObject, GridObject.ParentTile.GridPos + Vector2Int.left);
                    }
                    else
                    {
                        _hitWall = true;
                    }
                }
                else
                {
                    if (GridObject.ParentTile.TileExits.East)
                    {
                        _hitWall = !GridManager.Init.MoveObject(GridObject, GridObject.ParentTile.GridPos + Vector2Int.right);
                    }
                    else
                    {
                        _hitWall = true;
                    }
                }
            }
            else
            {
                if (MovingUp)
                {
                    if (GridObject.ParentTile.TileExits.North)
                    {
                        _hitWall = !GridManager.Init.MoveObject(GridObject, GridObject.ParentTile.GridPos + Vector2Int.up);
                    }
                    else
                    {
                        _hitWall = true;
                    }
                }
                else
                {
                    if (GridObject.ParentTile.TileExits.South)
                    {
                        _hitWall = !GridManager.Init.MoveObject(GridObject, GridObject.ParentTile.GridPos + Vector2Int.down);
                    }
                    else
                    {
                        _hitWall = true;
                    }
                }
            }
        }

        // Assigned whether or not a step happened. A regular tick clears the flag, and a forced
        // tick sets it. A forced tick on an already-moved car also skips its step and keeps the
        // flag set.
        AlreadyMoved = _forceMove;

        // On a wall the car does not move this tick; it only turns around and tries the opposite
        // way on its next tick.
        if (_hitWall == true)
        {
            FlipDirection();
        }
    }

    public void ResetMove()
    {
        AlreadyMoved = false;
    }

    /// <summary>
    /// Toggles only the flag for the car's own axis, then refreshes the sprite to match.
    /// </summary>
    private void FlipDirection()
    {
        if (Horizontal)
        {
            MovingLeft = !MovingLeft;
        }
        else
        {
            MovingUp = !MovingUp;
        }

        SetSprite();
    }

    /// <summary>
    /// Picks one of four sprites from the axis and that axis's direction flag; the flag of the
    /// other axis is ignored.
    /// </summary>
    private void SetSprite()
    {
        if (Horizontal)
        {
            if (MovingLeft)
            {
                CarSprite.sprite = GridSprites.Init.CarLeft;
            }
            else
            {
                CarSprite.sprite = GridSprites.Init.CarRight;
            }
        }
        else
        {
            if (MovingUp)
            {
                CarSprite.sprite = GridSprites.Init.CarUp;
            }
            else
            {
                CarSprite.sprite = GridSprites.Init.CarDown;
            }
        }
    }
}
