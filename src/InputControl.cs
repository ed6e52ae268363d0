/*
 * Static input queries that merge fixed keyboard keys with a Rewired player's buttons and track
 * which device was used last. Awake fetches the Rewired player for PlayerID into a static field
 * and resets the mode to keyboard; the static queries depend on that having run. Each query is
 * true only on the frame a key or button goes down. On a hit it sets the active control state, and
 * GameEvents is told only when that state actually changes.
 */
using UnityEngine;

public class InputControl : MonoBehaviour
{
    // ———————————————— UNITY SET VARIABLES ————————————————
    [HideInInspector]
    public int PlayerID = 0;
    // ———————————————— ————————————————

    // ———————————————— DEFER VARIABLES ————————————————
    public enum ActiveControlState { Keyboard, Controller }
    /// <summary>
    /// Static, so one value is shared by every caller and every InputControl instance.
    /// </summary>
    public static ActiveControlState ActiveControl = new ActiveControlState();
    // ———————————————— ————————————————

    // ———————————————— INPUT CONTROLLER FUNCTIONS ————————————————
    private static Rewired.Player PlayerIn;

    private void Awake()
    {
        // PlayerIn is static, so the InputControl whose Awake runs last decides which Rewired
        // player all the queries read.
        PlayerIn = Rewired.ReInput.players.GetPlayer(PlayerID);
        // Raises ControllerSwitch only if the state was Controller before this call.
        SetActiveControlState(ActiveControlState.Keyboard);
    }

    /// <summary>
    /// Keyboard keys are tested before the Rewired button. If both go down in the same frame, the
    /// state becomes Keyboard.
    /// </summary>
    public static bool Up()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            return SetActiveControlState(ActiveControlState.Keyboard);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            return SetActiveControlState(ActiveControlState.Keyboard);
        }
        if (PlayerIn.GetButtonDown("Up"))
        {
            return SetActiveControlState(ActiveControlState.Controller);
        }

        return false;
    }
    public static bool Down()
    {
        if (Input.GetKeyDown(KeyCode.S)) 
        {
            return SetActiveControlState(ActiveControlState.Keyboard);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            return SetActiveControlState(ActiveControlState.Keyboard); 
        }
        if (PlayerIn.GetButtonDown("Down"))
        {
            return SetActiveControlState(ActiveControlState.Controller);
        }

        return false;
    }
    public static bool Left()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            return SetActiveControlState(ActiveControlState.Keyboard); 
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            return SetActiveControlState(ActiveControlState.Keyboard);
        }
        if (PlayerIn.GetButtonDown("Left"))
        {
            return SetActiveControlState(ActiveControlState.Controller);
        }

        return false;
    }
    public static bool Right()
    {
        if (Input.GetKeyDown(KeyCode.D)) 
        {

            return SetActiveControlState(ActiveControlState.Keyboard); 
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {

            return SetActiveControlState(ActiveControlState.Keyboard); 
        }
        if (PlayerIn.GetButtonDown("Right"))
        {
            return SetActiveControlState(ActiveControlState.Controller);
        }

        return false;
    }
    /// <summary>
    /// Only Space counts on the keyboard for Confirm, and only Escape for Cancel.
    /// </summary>
    public static bool Confirm()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            return SetActiveControlState(ActiveControlState.Keyboard);
        }
        if (PlayerIn.GetButtonDown("Confirm"))
        {
            return SetActiveControlState(ActiveControlState.Controller); 
        }
        
        return false;
    }
    public static bool Cancel()
    {
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            return SetActiveControlState(ActiveControlState.Keyboard); 
        }
        if (PlayerIn.GetButtonDown("Cancel"))
        {
            return SetActiveControlState(ActiveControlState.Controller); 
        }
        
        return false;
    }
    // ———————————————— ————————————————

    // ———————————————— INPUT CONTROL BUFFERS ————————————————
    private static bool SetActiveControlState(ActiveControlState _state)
    {
        // The method always returns true, so each query returns its result directly as "pressed".
        // Repeated presses on the same device do not raise the event again.
        if(InputControl.ActiveControl != _state)
        {
            InputControl.ActiveControl = _state;
            GameEvents.Init.ControllerSwitch(_state);
        }

        return true;
    }
    // ———————————————— ————————————————
}
