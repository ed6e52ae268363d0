// Stand-in for Facepunch.Steamworks (its older Client API) with no Steam behind it: the cloud
// files and the achievements are kept in files under Application.persistentDataPath/SteamCloud.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Facepunch.Steamworks
{
    public static class Config
    {
        public static string Platform { get; private set; }
        public static void ForUnity(string _platform) => Platform = _platform;
    }

    public class Client : IDisposable
    {
        public static Client Instance { get; private set; }

        public RemoteStorage RemoteStorage { get; }
        public Stats Stats { get; } = new Stats();
        public Achievements Achievements { get; }

        public Client(uint _appId)
        {
            string _folder = Path.Combine(UnityEngine.Application.persistentDataPath, "SteamCloud");
            Directory.CreateDirectory(_folder);
            RemoteStorage = new RemoteStorage(_folder);
            Achievements = new Achievements(Path.Combine(_folder, "achievements.txt"));
            Instance = this;
        }

        /// <summary>
        /// Update does nothing in this stub, whereas the library's Client.Update runs Steam's
        /// pending callbacks.
        /// </summary>
        public void Update() { }

        public void Dispose()
        {
            if (Instance == this)
                Instance = null;
        }
    }

    public class RemoteStorage
    {
        readonly string Folder;

        internal RemoteStorage(string _folder) { Folder = _folder; }

        internal string PathOf(string _filename) => Path.Combine(Folder, _filename);

        public bool FileExists(string _filename) => File.Exists(PathOf(_filename));
        public string ReadString(string _filename) => File.ReadAllText(PathOf(_filename));

        public bool WriteString(string _filename, string _text)
        {
            File.WriteAllText(PathOf(_filename), _text);
            return true;
        }

        /// <summary>The file exists once something is written to it.</summary>
        public RemoteFile CreateFile(string _filename) => new RemoteFile(this, _filename);

        public RemoteFile OpenFile(string _filename) => FileExists(_filename) ? new RemoteFile(this, _filename) : null;
    }

    public class RemoteFile
    {
        readonly RemoteStorage Storage;
        public string FileName { get; }

        internal RemoteFile(RemoteStorage _storage, string _filename)
        {
            Storage = _storage;
            FileName = _filename;
        }

        public bool Delete()
        {
            File.Delete(Storage.PathOf(FileName));
            return true;
        }
    }

    /// <summary>Achievements are written as they change, so storing has nothing left to do.</summary>
    public class Stats
    {
        public bool StoreStats() => true;
    }

    /// <summary>One line a known achievement: its id, '=', then 1 when set and 0 when not.</summary>
    public class Achievements
    {
        readonly string FilePath;

        internal Achievements(string _filePath) { FilePath = _filePath; }

        Dictionary<string, bool> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(_line => _line.Split('=')).Where(_p => _p.Length == 2).ToDictionary(_p => _p[0], _p => _p[1] == "1")
            : new Dictionary<string, bool>();

        void Set(string _id, bool _state)
        {
            Dictionary<string, bool> _all = Read();
            _all[_id] = _state;
            File.WriteAllLines(FilePath, _all.Select(_p => _p.Key + "=" + (_p.Value ? "1" : "0")));
        }

        public Achievement[] All => Read().Select(_p => new Achievement(_p.Key, _p.Value)).ToArray();

        /// <summary>
        /// _apply is ignored here; in the library, true also stores the stats with Steam after
        /// setting the achievement, but this stub writes the file either way.
        /// </summary>
        public bool Trigger(string _id, bool _apply = true)
        {
            Set(_id, true);
            return true;
        }

        public bool Reset(string _id)
        {
            Set(_id, false);
            return true;
        }
    }

    public class Achievement
    {
        public string Id { get; }
        public bool State { get; }

        internal Achievement(string _id, bool _state)
        {
            Id = _id;
            State = _state;
        }
    }
}
