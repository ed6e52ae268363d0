/*
 * Swaps an Image between keyboard and controller prompt sprites. It follows the controller-switch
 * event and matches the active input once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPromptSwitcher : MonoBehaviour
{
    public Sprite Keyboard;
    public Sprite Controller;
    private Image _image;

    private void Start()
    {
        _image = GetComponent<Image>();
        GameEvents.Init.onControllerSwitch += SwapImage;
        SwapImage(InputControl.ActiveControl);
    }

    private void OnDestroy()
    {
        // Unsubscribing here stops the event from calling SwapImage on a destroyed component.
        GameEvents.Init.onControllerSwitch -= SwapImage;
    }

    private void SwapImage(InputControl.ActiveControlState _state)
    {
        switch (_state)
        {
            case InputControl.ActiveControlState.Keyboard:
                _image.sprite = Keyboard;
                break;
            case InputControl.ActiveControlState.Controller:
                _image.sprite = Controller;
                break;
        }
    }
}
