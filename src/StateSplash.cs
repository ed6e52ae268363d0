/*
 * Runs the intro splash. It hides the menus, plays the intro sound once, and steps the logo
 * through four sprites by elapsed time. It moves to the menu state on a key press or after three
 * seconds, but only once loading has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameStateManager;

public class StateSplash : MonoBehaviour
{
    public GameObject SplashScreen;
    public GameObject MainMenu;
    public GameObject CreditsMenu;
    public GameObject LevelSelect;
    public AudioClip SelteNixIntro;
    public Sprite[] LogoSprites;
    public SpriteRenderer LogoRenderer;

    void Start()
    {
        StartCoroutine(StateCheck());
    }

    IEnumerator StateCheck()
    {
        bool playedSound = false;
        float timeCount = 0;

        MainMenu.SetActive(false);
        CreditsMenu.SetActive(false);
        LevelSelect.SetActive(false);

        SplashScreen.SetActive(true);
        LogoRenderer.sprite = LogoSprites[0];

        // After this loop the coroutine ends, so GameSplash returning to the front of the queue
        // later would not be handled.
        while (StateQueue.Peek() == GameStates.GameSplash)
        {
            if (!playedSound)
            {
                Audio.Init.PlaySound(SelteNixIntro);
                playedSound = true;
            }

            // Sprite 0 shows until 0.4 s, sprite 1 until 0.8 s, sprite 2 until 1.45 s, and sprite
            // 3 after that. LogoSprites needs at least four entries.
            if (timeCount > .4f && timeCount < .8f)
            {
                LogoRenderer.sprite = LogoSprites[1];
            }

            if (timeCount > .8f && timeCount < 1.45f)
            {
                LogoRenderer.sprite = LogoSprites[2];
            }

            if (timeCount > 1.45f)
            {
                LogoRenderer.sprite = LogoSprites[3];
            }

            if (Input.anyKey || timeCount > 3)
            {
                 // Until LoadingComplete is true, a key press or the timeout does nothing and the
                 // loop keeps checking, so the splash can last past three seconds.
                 if (GameControl.LoadingComplete)
                 {
                    Audio.Init.StopAllSounds();
                    Enqueue(GameStates.GameMenu);
                    Dequeue();
                 }
            }

            timeCount += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        SplashScreen.SetActive(false);
    }
}
