/*
 * Routes music and sound effects through mixer snapshots. Each screen's Play method starts
 * StopPrevious, makes one looping source current, plays it only if music is on and the source is
 * idle, then blends the mixer over transitionTime. StopPrevious later silences the outgoing track.
 * ToggleMusic and ToggleSounds follow GameManager.musicOn and soundsOn, and each one-shot effect
 * checks soundsOn and its source's isPlaying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [Tooltip("Transition time in seconds")]
    public float transitionTime;
    /// <summary>
    /// Holds the track chosen by the latest Play method, and ToggleMusic replays it when music
    /// comes back on.
    /// </summary>
    public AudioSource currentMusic;

    public AudioMixerSnapshot channel1solo;
    public AudioMixerSnapshot channel2solo;
    public AudioMixerSnapshot channel3solo;
    public AudioMixerSnapshot channel4solo;
    public AudioMixerSnapshot ch2_ch3_full;
    public AudioMixerSnapshot ch3_ch4_full;
    public AudioMixerSnapshot allNone;
    public AudioMixerSnapshot musicOffSnapshot;
    public AudioMixerSnapshot musicOnSnapshot;
    public AudioMixerSnapshot soundsOffSnapshot;
    public AudioMixerSnapshot soundsOnSnapshot;

    public AudioSource quarovioSplash;
    public AudioSource startMenuLoop;

    public AudioSource locationConfirm;
    public AudioSource clock;
    public AudioSource locationOnMap;
    public AudioSource quizAmbient;
    public AudioSource ambientWoBeat;
    public AudioSource suspenseLoop;
    public AudioSource questLoop;

    public AudioSource buttonConfirm;
    public AudioSource infoSplash;
    public AudioSource nextLevel;
    public AudioSource quizTrue;
    public AudioSource quizFalse;

    /// <summary>
    /// Holds every looping track, filled in Start, so ToggleMusic can stop them all; the one-shot
    /// effect sources are not included.
    /// </summary>
    List<AudioSource> musicList = new List<AudioSource>();

    void Start()
    {
        musicList.Add(quarovioSplash);
        musicList.Add(startMenuLoop);
        musicList.Add(locationConfirm);
        musicList.Add(clock);
        musicList.Add(locationOnMap);
        musicList.Add(quizAmbient);
        musicList.Add(ambientWoBeat);
        musicList.Add(suspenseLoop);
        musicList.Add(questLoop);
    }

    /// <summary>
    /// Runs only when started with StartCoroutine, because a direct call just builds the iterator
    /// and changes nothing.
    /// </summary>
    public IEnumerator ToggleMusic()
    {
        if (GameManager.musicOn == true)
        {
            Debug.Log("Current Music: " + currentMusic.name);            
            currentMusic.Play();
            musicOnSnapshot.TransitionTo(0.3f);
        }
        else
        {
            musicOffSnapshot.TransitionTo(0.3f);
            // Waits out the 0.3 s fade so the tracks stop only once they are silent.
            yield return new WaitForSeconds(0.3f);
            foreach (AudioSource music in musicList)
            {
                music.Stop();
            }
            Debug.Log("All stopped, because GameManager.musicOn = " + GameManager.musicOn);
        }
    }
    public IEnumerator ToggleSounds()
    {
        if (GameManager.soundsOn == true)
        {
            soundsOnSnapshot.TransitionTo(0.3f);
        }
        else
        {
            soundsOffSnapshot.TransitionTo(0.3f);
        }
        // The lone yield makes this an iterator, so it is started with StartCoroutine like
        // ToggleMusic.
        yield return null;
    }

    IEnumerator StopPrevious()
    {
        // Read before the caller reassigns currentMusic, so this holds the outgoing track.
        AudioSource previousMusic = currentMusic;
        // With transitionTime 2, the wait is 3.5 s, which runs past the snapshot blend.
        yield return new WaitForSeconds(transitionTime + 1.5f);
        // If the same track was chosen again in the meantime it is left playing, so revisiting a
        // screen quickly keeps its music.
        if(previousMusic != null && previousMusic.isPlaying && previousMusic != currentMusic)
        {
            previousMusic.Stop();
        }
    }
    public void PlaySelectionScreenSound()
    {
        // Started before currentMusic changes so StopPrevious captures the outgoing track.
        StartCoroutine(StopPrevious());
        currentMusic = startMenuLoop;
        // The isPlaying check keeps a track still running from a recent screen from restarting at
        // its beginning.
        if (GameManager.musicOn == true && startMenuLoop.isPlaying == false)
        {
            startMenuLoop.Play();
        }
        channel1solo.TransitionTo(transitionTime);
    }
    public void PlayPanoramaScreenSound()
    {
        StartCoroutine(StopPrevious());
        currentMusic = clock;
        if (GameManager.musicOn == true && clock.isPlaying == false)
        {
            clock.Play();
        }
        channel2solo.TransitionTo(transitionTime);
    }
    public void PlayMarkerMapScreenSound()
    {
        StartCoroutine(StopPrevious());
        currentMusic = locationOnMap;
        if (GameManager.musicOn == true && locationOnMap.isPlaying == false)
        {
            locationOnMap.Play();
        }
        // Both snapshots are requested in the same frame, unlike Ch3Ch4Transition, which spaces
        // them by half the transition time.
        ch2_ch3_full.TransitionTo(transitionTime);
        channel3solo.TransitionTo(transitionTime);
    }
    public void PlayMarkerPlacedMusic()
    {
        StartCoroutine(StopPrevious());
        currentMusic = suspenseLoop;
        if (GameManager.musicOn == true && suspenseLoop.isPlaying == false)
        {
            suspenseLoop.Play();
        }
        // The snapshot blend runs as a coroutine because its second step is delayed.
        StartCoroutine(Ch3Ch4Transition());
    }
    IEnumerator Ch3Ch4Transition()
    {
        ch3_ch4_full.TransitionTo(transitionTime);
        // With transitionTime 2, channel4solo begins 1 s after ch3_ch4_full, midway through that
        // blend.
        yield return new WaitForSeconds(transitionTime / 2f);
        channel4solo.TransitionTo(transitionTime);
    }
    public void PlayQuizOrQuestScreenSound()
    {
        StartCoroutine(StopPrevious());
        currentMusic = ambientWoBeat;
        if (GameManager.musicOn == true && ambientWoBeat.isPlaying == false)
        {
            ambientWoBeat.Play();
        }
        channel3solo.TransitionTo(transitionTime);
    }
    public void PlayQuizScreenSound()
    {
        StartCoroutine(StopPrevious());
        currentMusic = quizAmbient;
        if (GameManager.musicOn == true && quizAmbient.isPlaying == false)
        {
            quizAmbient.Play();
        }
        channel4solo.TransitionTo(transitionTime);
    }
    public void PlayQuestScreenSound()
    {
        StartCoroutine(StopPrevious());
        currentMusic = questLoop;
        if (GameManager.musicOn == true && questLoop.isPlaying == false)
        {
            questLoop.Play();
        }
        channel4solo.TransitionTo(transitionTime);
    }

    public void PlayButtonConfirm()
    {
        // Plays only when sounds are on and the source reports it is not playing; the pitch is
        // randomised by up to 15% either way on each press.
        if (GameManager.soundsOn == true && buttonConfirm.isPlaying == false)
        {
            buttonConfirm.pitch = Random.Range(0.85f, 1.15f);
            buttonConfirm.PlayOneShot(buttonConfirm.clip);
        }
    }
    public void PlayMarkerPositionConfirm()
    {
        // The pitch varies by up to 10% either way, a narrower range than the button sound.
        if (GameManager.soundsOn == true && locationConfirm.isPlaying == false)
        {
            locationConfirm.pitch = Random.Range(0.9f, 1.1f);
            locationConfirm.PlayOneShot(locationConfirm.clip);
        }
    }
    public void PlayInfoSplash()
    {
        if (GameManager.soundsOn == true && infoSplash.isPlaying == false)
        {
            infoSplash.PlayOneShot(infoSplash.clip);
        }
    }
    public void PlayNextLevel()
    {
        if (GameManager.soundsOn == true && nextLevel.isPlaying == false)
        {
            nextLevel.PlayOneShot(nextLevel.clip);
        }
    }
    public void PlayQuizTrue()
    {
        if (GameManager.soundsOn == true && quizTrue.isPlaying == false)
        {
            quizTrue.PlayOneShot(quizTrue.clip);
        }
    }
    public void PlayQuizFalse()
    {
        if (GameManager.soundsOn == true && quizFalse.isPlaying == false)
        {
            quizFalse.PlayOneShot(quizFalse.clip);
        }
    }
}
