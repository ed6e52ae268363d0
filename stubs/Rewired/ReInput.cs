// Stand-in for the Rewired input plug-in: each player's actions are read from fixed joystick
// buttons through UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();

            public Player GetPlayer(int _playerId)
            {
                if (!Players.TryGetValue(_playerId, out Player _player))
                    Players[_playerId] = _player = new Player();
                return _player;
            }
        }
    }

    public class Player
    {
        /// <summary>The joystick button behind each action.</summary>
        public static readonly IReadOnlyDictionary<string, KeyCode> ActionButtons = new Dictionary<string, KeyCode>
        {
            ["Confirm"] = KeyCode.JoystickButton0,
            ["Cancel"] = KeyCode.JoystickButton1,
            ["Up"] = KeyCode.JoystickButton10,
            ["Down"] = KeyCode.JoystickButton11,
            ["Left"] = KeyCode.JoystickButton12,
            ["Right"] = KeyCode.JoystickButton13,
        };

        internal Player() { }

        /// <summary>
        /// Only the six named actions can return true. Rewired maps actions through its configured
        /// controller maps, including keyboards.
        /// </summary>
        public bool GetButtonDown(string _actionName) =>
            ActionButtons.TryGetValue(_actionName, out KeyCode _button) && Input.GetKeyDown(_button);
    }
}
