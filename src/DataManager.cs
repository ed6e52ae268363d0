/*
 * Saves and loads one object as JSON text in a .dat file under Unity's persistent data path, and
 * defines the serializable stats record that is stored this way.
 */
using System.IO;
using UnityEngine;

public class DataManager
{
    readonly string FilePath;

    public DataManager(string fileName)
    {
        FilePath = Application.persistentDataPath + "/" + fileName + ".dat";
    }

    public void Save<T>(T data)
    {
        string json = JsonUtility.ToJson(data);
        File.WriteAllText(FilePath, json);
    }

    public T Load<T>()
    {
        try
        {
            string json = File.ReadAllText(FilePath);
            T data = JsonUtility.FromJson<T>(json);
            return data;
        }
        catch
        {
            // Any read or parse failure, such as a missing file, returns default, which is null
            // for a class like GameStats.
            return default;
        }
    }
}

[System.Serializable]
public class GameStats
{
    /// <summary>
    /// Unlocked achievement keys joined by commas, with no trailing comma.
    /// </summary>
    public string AchievementList = "";
    public string LevelProgress = "";
    public string CurrentNode = "";
    public int MusicVol = 1;
    public int SFXVol = 1;
    public string VersionNumber = "";
}
