/*
 * When the credits state is at the front of the queue, shows the credits screen in place of the
 * main menu, waits for a Cancel input, then restores the menu and moves to the menu state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameStateManager;

public class StateCredits : MonoBehaviour
{
    public GameObject CreditsScreen;
    public GameObject MainMenu;

    private void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        while (true)
        {
            if (StateQueue.Peek() == GameStates.GameCredits)
            {
                MainMenu.SetActive(false);
                CreditsScreen.SetActive(true);
                yield return new WaitUntil(() => (InputControl.Cancel()));

                MainMenu.SetActive(true);
                CreditsScreen.SetActive(false);
                // Enqueue comes before Dequeue so the queue is never empty between the two calls.
                // Peek on an empty Queue throws.
                Enqueue(GameStates.GameMenu);
                Dequeue();
            }

            yield return new WaitForFixedUpdate();
        }
    }
}
