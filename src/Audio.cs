using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Two looping music sources take turns, so one can fade in while the other fades out. One-shot
/// sounds all go through the single SFX source.
/// </summary>
public class Audio : MonoBehaviour
{
    public static Audio Init = null;
    AudioSource[] musicSources;
    AudioSource sfxSource;
    int activeMusicSourceIndex;
    public float MusicVolume { get; private set; } = 1;
    public float SFXVolume { get; private set; } = 1;
    bool musicCrossfadeActive;
    Coroutine musicCrossfade;

    [Header("GameSFX")]
    public AudioClip GameTransition;
    public AudioClip BreakRoad;
    public AudioClip DeliverHeaven;
    public AudioClip DeliverHeck;

    private void Awake()
    {
        Init = this;
        musicSources = new AudioSource[2];

        for (int i = 0; i < musicSources.Length; i++)
        {
            GameObject newMusicSource = new GameObject("MusicSource" + (i + 1));
            musicSources[i] = newMusicSource.AddComponent<AudioSource>();
            musicSources[i].loop = true;
            newMusicSource.transform.parent = transform;
        }

        GameObject newSFXSource = new GameObject("SFXSource");
        sfxSource = newSFXSource.AddComponent<AudioSource>();
        newSFXSource.transform.parent = transform;

        musicCrossfadeActive = false;
    }

    public void StopAllSounds()
    {
        sfxSource.Stop();
    }

    /// <summary>
    /// The saved setting i becomes volume i/2: 0 is silent, 1 is 0.5 and 2 is 1.0.
    /// </summary>
    public void SetAudioVolume(int i)
    {
        MusicVolume = i / 2f;
        // While a crossfade runs, the coroutine sets both volumes on every step and already uses
        // the new MusicVolume.
        if (!musicCrossfadeActive)
        {
            musicSources[activeMusicSourceIndex].volume = MusicVolume;
            musicSources[1-activeMusicSourceIndex].volume = 0;
        }
        GameControl.GameSave.GameStats.MusicVol = i;
        GameControl.GameSave.SaveGameStats();
    }

    public void SetSFXVolume(int i)
    {
        SFXVolume = i / 2f;
        GameControl.GameSave.GameStats.SFXVol = i;
        GameControl.GameSave.SaveGameStats();
    }

    // Plays music on one AudioSource and crossfades it with the other if desired
    public void PlayMusic(AudioClip _clip, float _fadeLength = .5f, bool _lock = false)
    {
        //only crossfade if the audio clip is different
        if (musicSources[activeMusicSourceIndex].clip != _clip)
        {
            //update the active audio source
            activeMusicSourceIndex = 1-activeMusicSourceIndex;

            //set new clips and playtime values
            musicSources[activeMusicSourceIndex].clip = _clip;
            if (_lock)
            {
                // Compares the new clip's length in seconds with the old source's play position.
                // If the clip is long enough, the play position in seconds is copied across.
                if (musicSources[activeMusicSourceIndex].clip.length < musicSources[1 - activeMusicSourceIndex].time)
                {
                    // If the new song is shorter than the last one, set play time to 0
                    musicSources[activeMusicSourceIndex].timeSamples = 0;
                }
                else
                {
                    // If the new song is long enough, sync the play time
                    musicSources[activeMusicSourceIndex].time = musicSources[1 - activeMusicSourceIndex].time;
                    musicSources[activeMusicSourceIndex].Play();
                }
            }
            else
            {
                musicSources[activeMusicSourceIndex].timeSamples = 0;
            }

            musicSources[activeMusicSourceIndex].Play();
            // A fade still running is stopped, so only the newest fade sets the volumes.
            if (musicCrossfade != null)
                StopCoroutine(musicCrossfade);
            musicCrossfade = StartCoroutine(AnimateMusicCrossfade(_fadeLength));
        }
    }

    public AudioClip CurrentSong()
    {
        return musicSources[activeMusicSourceIndex].clip;
    }

    // Plays a sound on a non-loopable AudioSource
    public void PlaySound(AudioClip _clip)
    {
        sfxSource.PlayOneShot(_clip, SFXVolume);
    }

    /// <summary>
    /// Volume is SFXVolume - (distance/60 + 0.1). With SFXVolume 1 and distance 30 that gives 0.4.
    /// Nothing plays at distance 60 or more, or when the result is not above 0.
    /// </summary>
    public void PlaySound(AudioClip clip, float distance)
    {
        // No playing sounds beyond first room
        if (distance < 60)
        {
            // Make player volume way louder than distance sounds
            distance = distance / 60f + .1f;

            // If in the same room as the player, don't mute
            if (SFXVolume - distance > 0)
            {
                sfxSource.PlayOneShot(clip, SFXVolume - distance);
            }
        }
    }

    /// <summary>
    /// Each step adds deltaTime/_duration to Percent. With _duration 0 the float division gives
    /// infinity, and Lerp clamps it, so the fade finishes in one step.
    /// </summary>
    IEnumerator AnimateMusicCrossfade(float _duration)
    {
        musicCrossfadeActive = true;
        float Percent = 0;

        while (Percent < 1)
        {
            Percent += Time.deltaTime / _duration;
            musicSources[activeMusicSourceIndex].volume = Mathf.Lerp(0, MusicVolume, Percent);
            musicSources[1-activeMusicSourceIndex].volume = Mathf.Lerp(MusicVolume, 0, Percent);
            yield return new WaitForFixedUpdate();
        }

        // Once the flag is cleared, SetAudioVolume writes the source volumes directly again.
        musicCrossfadeActive = false;
    }
}
