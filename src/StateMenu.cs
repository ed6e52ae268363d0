/*
 * Runs the menu while the menu state is at the front of the queue. It starts the menu music,
 * awards star-count achievements, and opens either the main menu or level select. It then waits
 * for the state to change, hides both menus and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameStateManager;

public class StateMenu : MonoBehaviour
{
    public GameObject MainMenu;
    public GameObject LevelSelectObject;
    public AudioClip MenuMusic;
    public static bool SkipToLevelSelect;

    public Achievement OneStar;
    public Achievement TenStars;
    public Achievement TwentyStars;
    public Achievement ThirtyStars;
    public Achievement FourtyStars;
    public Achievement AllStar;

    private void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        while (true)
        {
            if (StateQueue.Peek() == GameStates.GameMenu)
            {
                Audio.Init.PlayMusic(MenuMusic, .5f, false);
                int starCount = 0;

                // Only entries equal to "2" count. For example, entries "2", "1", "2" give two
                // stars, which unlocks OneStar alone.
                foreach (string s in GameControl.Init.PrefLevelProgress)
                {
                    if (s == "2")
                        starCount++;
                }

                // Each threshold is checked on its own, so 25 stars unlocks OneStar, TenStars and
                // TwentyStars at once. Achievements that are already unlocked return early inside
                // UnlockAchievement.
                if (starCount >= 1)
                {
                    Achievements.Init.UnlockAchievement(OneStar);
                }
                if (starCount >= 10)
                {
                    Achievements.Init.UnlockAchievement(TenStars);
                }
                if (starCount >= 20)
                {
                    Achievements.Init.UnlockAchievement(TwentyStars);
                }
                if (starCount >= 30)
                {
                    Achievements.Init.UnlockAchievement(ThirtyStars);
                }
                if (starCount >= 40)
                {
                    Achievements.Init.UnlockAchievement(FourtyStars);
                }
                if (starCount >= 50)
                {
                    Achievements.Init.UnlockAchievement(AllStar);
                }

                if (SkipToLevelSelect)
                {
                    // The flag is used up here, so the next menu entry shows the main menu unless
                    // the flag is set again.
                    SkipToLevelSelect = false;
                    LevelSelectObject.SetActive(true);
                    LevelSelect.Init.RefreshMenu();
                    MainMenu.SetActive(false);
                }
                else
                {
                    MainMenu.SetActive(true);
                }

                // Stays in the menu until some other component replaces the state, checking once
                // per physics step.
                while (StateQueue.Peek() == GameStates.GameMenu)
                {
                    yield return new WaitForFixedUpdate();
                }

                // Hides whichever menu was shown and saves the game stats on the way out.
                MainMenu.SetActive(false);
                LevelSelectObject.SetActive(false);
                GameControl.GameSave.SaveGameStats();
            }

            yield return new WaitForSeconds(.1f);
        }
    }
}
