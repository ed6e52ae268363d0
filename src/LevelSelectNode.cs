/*
 * A map node with optional LevelData and four neighbour links, null meaning no exit.
 */
using UnityEngine;

public class LevelSelectNode : MonoBehaviour
{
	public LevelData	Level;

	public LevelSelectNode	North, East, West, South;
}
