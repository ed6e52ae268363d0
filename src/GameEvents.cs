/*
 * Central hub of C# events reached through the static Init. Each raise method invokes its event
 * only when something is subscribed.
 */
using System;
using UnityEngine;

public class GameEvents : MonoBehaviour
{
    public static GameEvents Init;
    private void Awake()
    {
        Init = this;
    }

    #region Level Events

    public event Action onGameEnded;
    public void GameEnded()
    {
        if (onGameEnded != null)
            onGameEnded();
    }

    #endregion

    public event Action<InputControl.ActiveControlState> onControllerSwitch;
    public void ControllerSwitch(InputControl.ActiveControlState _state)
    {
        if (onControllerSwitch != null)
            onControllerSwitch(_state);
    }
}
