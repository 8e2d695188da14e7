/*
 * Pauses this object's AudioSource when the first menu opens and resumes it with Play when the
 * last menu closes, through MenuManager events that Start subscribes and OnDestroy removes.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPauseOnGamePause : MonoBehaviour {

	// Use this for initialization
	void Start () {
        MenuManager.Instance.OnFirstMenuOpened += OnPause;
        MenuManager.Instance.OnLastMenuClosed += OnUnpause;
	}

    void OnPause()
    {
        this.audio.Pause();
    }

    void OnUnpause()
    {
        this.audio.Play();
    }

    void OnDestroy()
    {
        // Checked first so teardown does not reach for a MenuManager that no longer exists.
        if (MenuManager.InstanceExists)
        {
            MenuManager.Instance.OnFirstMenuOpened -= OnPause;
            MenuManager.Instance.OnLastMenuClosed -= OnUnpause;
        }
    }
}
