/*
 * A ghost on the grid with one of three alignments. Awake registers it with GameControl. Start
 * reveals it, showing its alignment sprite, and starts a jitter loop. CollectGhost hands the
 * alignment to GameControl and only removes the ghost from the grid if GameControl accepts it.
 */
using System.Collections;
using UnityEngine;

public class Ghost : MonoBehaviour
{
    public enum GhostType { Good, Bad, Neutral };

    // ———————————————— UNITY SET VARIABLES ————————————————
    public GhostType GhostAlignment = new GhostType();
    /// <summary>
    /// GridTile sets GhostAlignment right after spawning, so the alignment is already in place when
    /// Start calls RevealGhost.
    /// </summary>
    public SpriteRenderer GhostSprite;
    public bool NeutralGhost = false;
    // ———————————————— ————————————————

    public bool IsRevealed { get; private set; } = false;

    private void Awake()
    {
        GameControl.Init.AddGhost(this);
    }

    private void Start()
    {
        RevealGhost();
        StartCoroutine(AnimateGhost());
    }

    private IEnumerator AnimateGhost()
    {
        while(true)
        {
            // Random.Range with int arguments excludes the upper bound, so each axis gets 0 or 1
            // and the sprite lands on one of four points of a 0.1 square.
            GhostSprite.transform.localPosition = new Vector3(
                Random.Range(0, 2),
                Random.Range(0, 2),
                0
                ) * 0.1f;

            yield return new WaitForSeconds(0.5f);
        }
    }

    public void RevealGhost()
    {
        // An alignment outside the three cases leaves the sprite as it is but still marks the
        // ghost revealed.
        switch (GhostAlignment)
        {
            case GhostType.Good:
                GhostSprite.sprite = GridSprites.Init.GoodGhost;
                break;
            case GhostType.Bad:
                GhostSprite.sprite = GridSprites.Init.BadGhost;
                break;
            case GhostType.Neutral:
                GhostSprite.sprite = GridSprites.Init.NeutralGhostBlue;
                break;
        }

        IsRevealed = true;
    }

    public void CollectGhost()
    {
        // When AddGhost returns false the ghost stays on its tile and stays in GameControl's list.
        if(GameControl.Init.AddGhost(GhostAlignment))
        {
            GameControl.Init.RemoveGhost(this);
            GridManager.Init.DestroyObject(GetComponent<GridObject>());
        }
    }
}
