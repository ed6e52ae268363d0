using UnityEngine;


public class GameData
{
    DataManager DataManager;
    public GameStats GameStats;
    public bool IsLoaded;

    /// <summary>
    /// This must run before SaveGameStats, because the DataManager is created here.
    /// </summary>
    public void Init()
    {
        DataManager = new DataManager("DDAB_Save");
        GameStats = new GameStats();
        // The load replaces the fresh instance. A null result means the file was missing or could
        // not be read.
        GameStats = LoadGameStats();

        // This would most likely mean the save data was corrupted or somehow removed. Reset the data.
        if (GameStats == null)
        {
            Debug.LogWarning("An error occured when loading save data. Either the data was corrupted, removed, or tampered with. Removing all data and starting over.");
            GameControl.Init.AddLoadingText("Save data empty, starting new file.");
            ResetGameStats();
        }

        IsLoaded = true;
    }

    public void SaveGameStats()
    {
        DataManager.Save(GameStats);

        // Save to Steam if we are online
        if (GameControl.Init.SteamEnabled && Time.time > 5)
            SteamIntegration.Init.SaveToSteam(GameStats);
    }

    public GameStats LoadGameStats()
    {
        return DataManager.Load<GameStats>();
    }

    public void ResetGameStats()
    {
        GameStats = new GameStats();
        SaveGameStats();
    }
}
