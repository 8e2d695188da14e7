/*
 * Sets the attached AudioSource's volume to 0 or 1 to match the sound-effect setting, once in
 * Start and again whenever the setting's change event fires; OnDestroy unsubscribes only if
 * PlayerDataManager still exists.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SoundEffectVolumeManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{ 
		PlayerDataManager.Instance.playerSettings.OnSoundEffectSettingChanged += OnSoundEffectSettingChanged;
		OnSoundEffectSettingChanged ();
	}

	public bool muted
	{
		set
		{
			if(value)
				GetComponent<AudioSource>().volume = 0.0f;
			else
				GetComponent<AudioSource>().volume = 1.0f;
		}
	}

	private void OnSoundEffectSettingChanged ()
	{
		if(!PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
		{
			muted = true;
		}
		else
		{
			muted = false;
		}

	}

	// Attempt at safe delegate removal
	private void OnDestroy ()
	{
		if(PlayerDataManager.InstanceExists)
			PlayerDataManager.Instance.playerSettings.OnSoundEffectSettingChanged -= OnSoundEffectSettingChanged;
	}
}
