/*
 * Plays background music as a one-shot intro followed by a looping clip, and starts or stops it
 * whenever the music setting changes. A coroutine polls the playback position and swaps in the
 * loop clip shortly before the intro ends. Stopping cancels that coroutine as well, so a pending
 * swap cannot restart the music.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class BGMLooper : MonoBehaviour {
    public AudioClip Intro;
    public AudioClip Loop;

    private AudioSource source;

	// Use this for initialization
	void Start () {
        source = this.audio;
        PlayerDataManager.Instance.playerSettings.OnMusicSettingChanged += OnMusicSettingChanged;

        if( PlayerDataManager.Instance.playerSettings.MusicEnabled )
        {
            StartPlaying();
        }
    }

    void OnMusicSettingChanged()
    {
        if( PlayerDataManager.Instance.playerSettings.MusicEnabled )
        {
            StartPlaying();
        } else
        {
            StopPlaying();
        }
    }

    public void StartPlaying()
    {
            source.clip = Intro;
            source.loop = false;
            source.playOnAwake = false;
            source.Play();

            StartCoroutine(IntroToLoopTransition());
    }

    void StopPlaying()
    {
        StopAllCoroutines();
        source.Stop();
    }

    IEnumerator IntroToLoopTransition()
    {
        int clipLength = Intro.samples;
        // Swaps 2000 samples before the intro's last sample instead of waiting for it to finish;
        // an intro shorter than that swaps on the first check.
        while(source.timeSamples < clipLength - 2000)
        {
            yield return null;
        }

        source.clip = Loop;
        source.loop = true;
        source.Play();
    }

    void OnDestroy()
    {
        if (PlayerDataManager.InstanceExists)
        {
            PlayerDataManager.Instance.playerSettings.OnMusicSettingChanged -= OnMusicSettingChanged;
        }
    }
}
