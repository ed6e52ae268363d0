/*
 * Holds Inspector-assigned sprites for roads, map tiles, ghosts, cars and pickups, shared through
 * the static Init set in Awake.
 */
using UnityEngine;

public class GridSprites : MonoBehaviour
{
    public static GridSprites Init;
    
    /// <summary>
    /// The road, fragile and broken sets share the shape names one, straight, curve, three and
    /// four; only this set has a zero shape.
    /// </summary>
    [Header("Road Sprites")]
    public Sprite RoadOne;
    public Sprite RoadStraight;
    public Sprite RoadCurve;
    public Sprite RoadThree;
    public Sprite RoadFour;
    public Sprite RoadZero;

    [Header("Fragile Road Sprites")]
    public Sprite FragileRoadOne;
    public Sprite FragileRoadStraight;
    public Sprite FragileRoadCurve;
    public Sprite FragileRoadThree;
    public Sprite FragileRoadFour;

    [Header("Broken Road Sprites")]
    public Sprite BrokenRoadOne;
    public Sprite BrokenRoadStraight;
    public Sprite BrokenRoadCurve;
    public Sprite BrokenRoadThree;
    public Sprite BrokenRoadFour;

    [Header("Map Sprites")]
    public Sprite Empty;
    /// <summary>
    /// Arrays hold sprite variants for each map tile type.
    /// </summary>
    public Sprite[] Corner;
    public Sprite[] Edge;
    public Sprite[] Filler;
    public Sprite[] Heck;
    public Sprite[] HeckClose;
    public Sprite[] Heaven;
    public Sprite[] HeavenClose;
    public Sprite[] Buildings;

    [Header("Ghost Sprites")]
    public Sprite GoodGhost;
    public Sprite BadGhost;
    public Sprite NeutralGhost;
    /// <summary>
    /// A second neutral ghost sprite, separate from NeutralGhost.
    /// </summary>
    public Sprite NeutralGhostBlue;

    [Header("Car Sprites")]
    public Sprite CarRight;
    public Sprite CarLeft;
    public Sprite CarUp;
    public Sprite CarDown;

    [Header("Pickup Sprites")]
    public Sprite GasCan;

    private void Awake()
    {
        Init = this;
    }
}
