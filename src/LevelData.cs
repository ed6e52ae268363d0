/*
 * A ScriptableObject asset, created from the Create menu, that holds one level's name, image,
 * number and bus timer.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Level", menuName = "Scriptable Objects/Level")]
public class LevelData : ScriptableObject
{
    public string LevelName;
    public Texture2D LevelImage;
    public int LevelNumber;
    public int BusTimer;
}
