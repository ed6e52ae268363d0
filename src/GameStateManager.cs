/*
 * Holds a static queue of game states whose front entry is the current state. Each state component
 * polls Peek and hands over by enqueuing the next state and then dequeuing its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
                  
public class GameStateManager : MonoBehaviour
{
    public enum GameStates
    {
        GameSplash,
        GameMenu,
        GameCredits,
        GameInit,
        GameStart,
        GamePlay,
        GameEnd
    }

    public static Queue<GameStates> StateQueue = new Queue<GameStates>();

    private void Awake()
    {
        // Seeding in Awake means the state coroutines started in Start find an entry to Peek.
        Enqueue(GameStates.GameSplash);
    }

    public static void Dequeue()
    {
        StateQueue.Dequeue();
    }

    public static void Enqueue(GameStates _state)
    {
        StateQueue.Enqueue(_state);
    }
}
