using System;
using UnityEngine;

/// <summary>
/// Does Unity's part: builds the scene, then reads standard input a line at a time. A KeyCode name
/// presses that key for one frame, "wait N" runs N seconds, an empty line just waits; after each
/// line one second of frames runs and the screen is printed. --steam turns on the Steam build.
/// </summary>
public static class Program
{
    public static void Main(string[] _args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scene _scene = Scene.Build(Array.IndexOf(_args, "--steam") >= 0);
        Show(_scene, Engine.FrameTime);

        string _line;
        while (!Engine.QuitRequested && (_line = Console.ReadLine()) != null)
        {
            _line = _line.Trim();
            if (_line.StartsWith("wait ") && float.TryParse(_line.Substring(5), out float _seconds))
                Engine.Run(_seconds);
            else if (Enum.TryParse(_line, true, out KeyCode _key) && !int.TryParse(_line, out _))
                Engine.Press(_key);
            else if (_line != "")
                Console.WriteLine("Unknown key: " + _line);
            Show(_scene, 1);
        }
        if (Engine.QuitRequested)
            Console.WriteLine("The game has quit.");
    }

    static void Show(Scene _scene, float _seconds)
    {
        Engine.Run(_seconds);
        if (Engine.QuitRequested)
            return;
        Console.WriteLine($"======== {Time.time:F1} s ========");
        Console.Write(TextScreen.Render(_scene));
    }
}
