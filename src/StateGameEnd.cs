/*
 * Ends a level once the end state reaches the front of the queue, and picks a path from static
 * flags. ReturnOverride goes straight back to level select. LevelReset rebuilds the same level
 * through the init state. Otherwise GameWon picks the win or lose screen. A win records progress
 * for the level, and WrongDropoff decides the value and whether the gold screen shows. On the lose
 * screen, Confirm retries and Cancel returns to level select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static GameStateManager;

public class StateGameEnd : MonoBehaviour
{
    public GameObject GameGrid;
    public GameObject GameUI;
    public GameObject WinScreen;
    public GameObject WinScreenGold;
    public GameObject WinScreenPrompt;
    public GameObject LoseScreen;
    public GameObject LoseScreenPrompt;
    public AudioClip GameWin;
    public AudioClip GameWinStar;
    public AudioClip GameLose;

    /// <summary>
    /// GameWon is read here but never cleared, so it keeps its last value until other code sets it
    /// again.
    /// </summary>
    public static bool GameWon;
    /// <summary>
    /// When set, a win records progress value 1 with no gold screen. When clear, it records value 2
    /// and shows the gold screen.
    /// </summary>
    public static bool WrongDropoff;
    public static bool ReturnOverride;
    public static bool LevelReset;

    private void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        while (true)
        {
            if (StateQueue.Peek() == GameStates.GameEnd)
            {
                // Raised each time the end state is handled, before any flag is read, so all three
                // paths get it.
                GameEvents.Init.GameEnded();

                if (ReturnOverride)
                {
                    WrongDropoff = false;
                    ReturnOverride = false;
                    GridManager.Init.ClearGrid();
                    // Makes StateMenu open level select instead of the main menu when the menu
                    // state starts.
                    StateMenu.SkipToLevelSelect = true;
                    Enqueue(GameStates.GameMenu);
                    Dequeue();
                    GameGrid.gameObject.SetActive(false);
                    GameUI.gameObject.SetActive(false);
                }
                else if (LevelReset)
                {
                    LevelReset = false;
                    WrongDropoff = false;
                    GridManager.Init.ClearGrid();
                    SpiritCard.Init.ClearText();
                    GameStateManager.Enqueue(GameStates.GameInit);
                    // Tells StateGameInit to keep the current music instead of picking a new
                    // gameplay track.
                    StateGameInit.LevelReset = true;
                    GameStateManager.Dequeue();
                }
                else
                {
                    if (GameWon)
                    {
                        WinScreen.gameObject.SetActive(true);
                        // Gold starts hidden on every win and is shown only in the branch without
                        // a wrong dropoff.
                        WinScreenGold.SetActive(false);
                        WinScreenPrompt.gameObject.SetActive(false);
                           
                        if (WrongDropoff)
                        {
                            Audio.Init.PlaySound(GameWin);
                            WrongDropoff = false;
                            // LevelNumber - 1 turns the level number into a zero-based index, so
                            // level 3 writes index 2.
                            GameControl.Init.SetLevelProgress(StateGameInit.CurrentLevel.LevelNumber - 1, 1);
                        }
                        else
                        {
                            Audio.Init.PlaySound(GameWinStar);
                            WinScreenGold.SetActive(true);
                            GameControl.Init.SetLevelProgress(StateGameInit.CurrentLevel.LevelNumber - 1, 2);
                        }
                            
                        // The prompt and the key wait come only after half a second.
                        yield return new WaitForSeconds(.5f);
                        WinScreenPrompt.gameObject.SetActive(true);
                        StateMenu.SkipToLevelSelect = true;
    
                        // Input.anyKey is true while any key or mouse button is held, so any press
                        // leaves the win screen.
                        yield return new WaitUntil(() => (Input.anyKey));
                        WinScreen.gameObject.SetActive(false);
                        GridManager.Init.ClearGrid();
                        GameGrid.gameObject.SetActive(false);
                        GameUI.gameObject.SetActive(false);
                        Audio.Init.PlaySound(Audio.Init.GameTransition);
                        Enqueue(GameStates.GameMenu);
                        Dequeue();
                    }
                    else
                    {
                        LoseScreen.gameObject.SetActive(true);
                        LoseScreenPrompt.gameObject.SetActive(false);
                        WrongDropoff = false;     
                        Audio.Init.PlaySound(GameLose);
                        yield return new WaitForSeconds(.5f);
                        LoseScreenPrompt.gameObject.SetActive(true);

                        bool retry = false;

                        // Waits for a key and retries on Confirm. Any key that isn't Confirm or
                        // Cancel loops back to wait again.
                        do
                        {
                            yield return new WaitUntil(() => (Input.anyKey));

                            if (InputControl.Confirm())
                            {
                                LoseScreen.gameObject.SetActive(false);
                                GridManager.Init.ClearGrid();
                                SpiritCard.Init.ClearText();
                                StateGameInit.LevelReset = true;
                                GameStateManager.Enqueue(GameStates.GameInit);
                                GameStateManager.Dequeue();
                                Audio.Init.PlaySound(Audio.Init.GameTransition);
                                retry = true;
                                break;
                            }

                        } while (!InputControl.Cancel());

                        // Reached only through Cancel, because Confirm sets retry and breaks out
                        // first.
                        if (!retry)
                        {
                            LoseScreen.gameObject.SetActive(false);
                            GridManager.Init.ClearGrid();
                            StateMenu.SkipToLevelSelect = true;
                            GameStateManager.Enqueue(GameStates.GameMenu);
                            GameStateManager.Dequeue();
                            Audio.Init.PlaySound(Audio.Init.GameTransition);
                            GameGrid.gameObject.SetActive(false);
                            GameUI.gameObject.SetActive(false);
                        }
                    }
                }

                LoseScreen.gameObject.SetActive(false);
            }

            // Every path replaces GameEnd at the front of the queue, so this block is not entered
            // again until another level ends. Between ends, the state is polled every tenth of a
            // second.
            yield return new WaitForSeconds(.1f);
        }
    }
}
