/*
 * Four booleans, one per compass direction, with no behaviour of their own.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public struct Exits
{
	public bool North, East, South, West;
}
