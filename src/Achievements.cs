/*
 * Records which achievements are unlocked as a list of keys, stored as one comma-joined string in
 * the save's game stats, and shows each new unlock through a queued popup. UnlockAchievement
 * checks the in-memory list, adds and saves the key, queues the popup, and sends the key to Steam
 * with an "ACH_" prefix unless the unlock came from Steam. LoadAchievementProgress should run
 * before any unlock, because saving overwrites the stored string with the in-memory list, which
 * starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Achievement", menuName = "Scriptable Objects/Achievement")]
public class Achievement : ScriptableObject
{
    public string Key;
    public string SteamKey;
    public string Title;
    public Sprite Icon;
}

public class AchievementPopup : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Animator Anim;
    /// <summary>
    /// AddAchievementToQueue fills this queue and DisplayAchievement takes entries one at a time,
    /// so unlocks that arrive close together are shown in turn and don't overwrite each other.
    /// </summary>
    public Queue<Achievement> AchievementQueue = new Queue<Achievement>();

    private void Start()
    {
        StartCoroutine(DisplayAchievement());
    }

    public void AddAchievementToQueue(Achievement _achievement)
    {
        AchievementQueue.Enqueue(_achievement);
    }

    public IEnumerator DisplayAchievement()
    {
        while (true)
        {
            if (AchievementQueue.Count > 0)
            {
                Achievement a = AchievementQueue.Dequeue();
                Icon.sprite = a.Icon;
                Title.text = a.Title;
                Anim.SetTrigger("Achievement_Trigger");
                // Holds each popup for five seconds before the next entry is dequeued. An empty
                // queue is checked again every second.
                yield return new WaitForSeconds(5f);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }
}

public class Achievements: MonoBehaviour
{
    /// <summary>
    /// Start sets this to the instance, and other components reach the key list through it.
    /// </summary>
    public static Achievements Init = null;
    public bool DebugMode;
    public AchievementPopup Popup;
    public Achievement[] AllAchievements;
    private List<string> AchievementKeyList = new List<string>();

    public void Start()
    {
        Init = this;
    }

    public void LoadAchievementProgress()
    {
        string s = GameControl.GameSave.GameStats.AchievementList;

        if (DebugMode)
        {
            Debug.Log("Loading achievement key list... " + s);
        }

        // Empty entries are dropped, so an empty list loads no key and sends none to Steam.
        string[] keys = s.Split(new char[] { char.Parse(",") }, System.StringSplitOptions.RemoveEmptyEntries);

        AchievementKeyList.Clear();

        foreach (string k in keys)
        {
            AchievementKeyList.Add(k);
            if (GameControl.Init.SteamEnabled)
            {
                // Loading sends every stored key to Steam again, so Steam picks up unlocks that
                // were only stored locally.
                SteamIntegration.Init.TriggerAchievement("ACH_" + k);
            }
        }
    }

    void SaveAchievementProgress()
    {
        string s = "";

        foreach (string k in AchievementKeyList)
        {
            if (k != "")
            {
                // Each key gets a trailing comma, and the last comma is then cut off. For keys "A"
                // and "B", s becomes "A," then "A,B," and finally "A,B". An empty list stays "".
                s += k + ",";
            }
        }

        if (s.Length > 0)
        {
            s = s.Substring(0, s.Length - 1);
        }

        if (DebugMode)
        {
            Debug.Log("Saving achievement key list... " + s);
        }

        GameControl.GameSave.GameStats.AchievementList = s;

        GameControl.GameSave.SaveGameStats();
    }

    public void ClearAchievementProgress()
    {
        if (DebugMode)
            Debug.Log("Clearing all achievements...");

        if (GameControl.Init.SteamEnabled)
        {
            foreach (string k in AchievementKeyList)
            {
                // Steam reset reads the keys still in the list, so it has to run before the Clear
                // below.
                SteamIntegration.Init.ResetAchievement("ACH_" + k);
            }
        }

        AchievementKeyList.Clear();
        SaveAchievementProgress();
    }

    bool CheckIfAchievementUnlocked(string _key)
    {
        bool b = false;

        foreach (string s in AchievementKeyList)
        {
            if (_key == s)
            {
                b = true;
                break;
            }
        }

        if (DebugMode)
        {
            Debug.Log(string.Format("Checking to see if acheivement {0} is unlocked ... {1}", _key, b));
        }

        return b;
    }

    public void UnlockAchievement(Achievement _achievement, bool _silent = false, bool _fromSteam = false)
    {
        // A key that is already unlocked returns here before any save, popup or Steam call, so
        // repeated calls have no further effect.
        if (CheckIfAchievementUnlocked(_achievement.Key))
            return;

        AchievementKeyList.Add(_achievement.Key);
        SaveAchievementProgress();

        if (DebugMode)
        {
            Debug.Log("Achievement unlocked! " + _achievement.Title);
        }

        Popup.AddAchievementToQueue(_achievement);

        // _fromSteam keeps an unlock that Steam reported from being sent back to Steam.
        if (GameControl.Init.SteamEnabled && !_fromSteam)
        {
            SteamIntegration.Init.TriggerAchievement("ACH_" + _achievement.Key);
        }
    }
}
