using System.Collections;
using UnityEngine;

/// <summary>
/// This class is relatively simple and is set de premier in order to control the volume of the background music.
/// WHen there are menus up, they should fade out with urgency to prevent overbearingly epic music with the
/// "GAME PAUSED" text up.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ListenerFader : MonoBehaviour
{
	public float VolumeFadeTime = .5f;
	public float QuietVolume = .25f;
	
	private float previousVolume;
	private bool unpausing;

	void Start()
	{
		if (!PlayerDataManager.Instance.playerSettings.MusicEnabled)
		{
			audio.Stop();
		}
		
		MenuManager.Instance.OnFirstMenuOpened += GamePaused;
		MenuManager.Instance.OnLastMenuClosed += GameUnpaused;
	}
	
	void OnDestroy()
	{
		if (MenuManager.InstanceExists)
		{
			MenuManager.Instance.OnFirstMenuOpened -= GamePaused;
			MenuManager.Instance.OnLastMenuClosed -= GameUnpaused;
		}
	}

	void GamePaused()
	{
		// The volume is remembered on pause so unpausing can return to it; while the fade back to
		// it is still running, the remembered volume is kept. A second pause without an unpause
		// would overwrite it with the quiet level.
		if (!unpausing) previousVolume = audio.volume;
		unpausing = false;
		// Started by name, so that the string overload stops a fade that is already running.
		StopCoroutine("ChangeVolume");
		StartCoroutine("ChangeVolume", QuietVolume);
	}

	void GameUnpaused()
	{
		unpausing = true;
		StopCoroutine("ChangeVolume");
		StartCoroutine("ChangeVolume", previousVolume);
	}

	/// <summary>
	/// This method is utilized to adjust the music from it's current volume to a given newVolume over the course
	/// of VolumeFadeTime seconds.
	/// </summary>
	/// <param name="newVolume">
	/// The new volume to try to reach.
	/// </param>
	IEnumerator ChangeVolume(float newVolume)
	{
		float timeLeft = VolumeFadeTime;
		float startingVolume = audio.volume;

		while(timeLeft > 0)
		{
			// This uses TimeManager's delta rather than Time.deltaTime, so the fade keeps going
			// when the game is paused.
			timeLeft -= TimeManager.Instance.ActualDeltaTime;
			// The t value runs from 0 to 1 over VolumeFadeTime. The final step can overshoot past
			// 1, and Lerp clamps it to newVolume.
			audio.volume = Mathf.Lerp(startingVolume, newVolume, 1.0f - (timeLeft / VolumeFadeTime));
			yield return null;
		}
		unpausing = false;
	}
}
