/*
 * Shows who sits on the bus by giving each seat the GridSprites sprite that matches the ghost
 * type, and blanks every seat when cleared.
 */
using UnityEngine;

public class BusSeatUI : MonoBehaviour
{
    public SpriteRenderer[] BusSeat;

    public void SetSeat(int _seat, Ghost.GhostType _ghostType)
    {
        // A type the switch doesn't list leaves the seat's sprite unchanged. _seat must be a valid
        // BusSeat index.
        switch (_ghostType)
        {
            case Ghost.GhostType.Good:
                BusSeat[_seat].sprite = GridSprites.Init.GoodGhost;
                break;
            case Ghost.GhostType.Bad:
                BusSeat[_seat].sprite = GridSprites.Init.BadGhost;
                break;
            case Ghost.GhostType.Neutral:
                BusSeat[_seat].sprite = GridSprites.Init.NeutralGhostBlue;
                break;
        }
    }

    public void ClearSeats()
    {
        foreach (SpriteRenderer S in BusSeat)
        {
            S.sprite = null;
        }
    }
}
