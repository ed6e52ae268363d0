/*
 * Records the tile an object stands on, releases the previous tile, and positions the object 0.1
 * along negative z from the tile.
 */
using UnityEngine;

public class GridObject : MonoBehaviour
{
    public GridTile ParentTile { get; private set; }

    public void MoveToTile(GridTile _tile)
    {
        if (ParentTile != null)
            ParentTile.SetChildObj(null);
        
        ParentTile = _tile;
        transform.position = _tile.transform.position + Vector3.back * 0.1f;
    }
}
