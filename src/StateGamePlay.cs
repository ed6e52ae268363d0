/*
 * Watches for the player quitting during play. A Cancel input clears the move count and goes
 * through the end state with ReturnOverride set, which leads back to level select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameStateManager;

public class StateGamePlay : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        while (true)
        {
            if (StateQueue.Peek() == GameStates.GamePlay)
            {
                // The wait also ends when another component changes the state, so Cancel is
                // checked once and the loop then sees the new state.
                yield return new WaitUntil(() => (Input.anyKey || StateQueue.Peek() != GameStates.GamePlay));

                if (InputControl.Cancel())
                {
                    GameControl.ClearMoveCount();
                    StateGameEnd.ReturnOverride = true;
                    Enqueue(GameStates.GameEnd);
                    Dequeue();
                }
            }

            yield return new WaitForSeconds(.1f);
        }
    }
}
