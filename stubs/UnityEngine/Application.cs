// Stand-in for Unity's platform services: Application, Screen, Cursor, Debug and JsonUtility.
// Nothing here opens a window: Screen only keeps the mode and size that the game asks for.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer }

    public static class Application
    {
        static string _persistentDataPath;

        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>A folder under the user's home unless the host or a test sets another.</summary>
        public static string persistentDataPath
        {
            get
            {
                _persistentDataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "Program");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }

        public static void OpenURL(string _url) => Console.WriteLine("Opening " + _url);

        public static void Quit() => Engine.QuitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int _width, int _height, bool _fullScreen)
        {
            width = _width;
            height = _height;
            fullScreen = _fullScreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>Writes to standard error, so standard output keeps the screen.</summary>
    public static class Debug
    {
        public static void Log(object _message) => Console.Error.WriteLine(_message);
        public static void LogWarning(object _message) => Console.Error.WriteLine("Warning: " + _message);
    }

    /// <summary>Public fields to and from JSON; a malformed text throws, as in Unity.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object _obj) => JsonSerializer.Serialize(_obj, _obj.GetType(), Options);
        public static T FromJson<T>(string _json) => JsonSerializer.Deserialize<T>(_json, Options);
    }
}
