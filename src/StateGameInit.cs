/*
 * Starts a level when the init state reaches the front of the queue. It shows the grid and UI,
 * builds the grid from the static CurrentLevel, plays the start sound and hands over to the play
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameStateManager;

public class StateGameInit : MonoBehaviour
{
    public GameObject GameGrid;
    public GameObject GameUI;
    public AudioClip GameStart;
    public AudioClip[] GameplayMusic;

    /// <summary>
    /// Must be set before GameInit is enqueued, because GenerateGrid receives it as is.
    /// </summary>
    public static LevelData CurrentLevel;
    public static bool LevelReset;

    private void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        while (true)
        {
            if (StateQueue.Peek() == GameStates.GameInit)
            {
                GameGrid.gameObject.SetActive(true);
                GameUI.gameObject.SetActive(true);
                GridManager.Init.GenerateGrid(CurrentLevel);
                Audio.Init.PlaySound(GameStart);

                // On a reset the music already playing continues. Otherwise a random gameplay
                // track starts with no fade. Random.Range with ints excludes the maximum, so
                // GameplayMusic needs at least one clip.
                if (!LevelReset)
                    Audio.Init.PlayMusic(GameplayMusic[Random.Range(0, GameplayMusic.Length)], 0, false);
                LevelReset = false;
                GameStateManager.Enqueue(GameStates.GamePlay);
                GameStateManager.Dequeue();
            }

            yield return new WaitForSeconds(.1f);
        }

    }
}
