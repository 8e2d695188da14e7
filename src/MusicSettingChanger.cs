/*
 * Starts or stops the attached audio source whenever the player's music setting changes,
 * subscribing to that event in Start.
 */
using UnityEngine;
[RequireComponent( typeof( AudioSource ) )]
public class MusicSettingChanger : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        PlayerDataManager.Instance.playerSettings.OnMusicSettingChanged += OnMusicSettingChanged;
	}

    private void OnDestroy()
    {
        // Unsubscribes only while the manager exists, so the setting event no longer calls into
        // this destroyed component.
        if( PlayerDataManager.InstanceExists )
        {
            PlayerDataManager.Instance.playerSettings.OnMusicSettingChanged -= OnMusicSettingChanged;
        }
    }
	
    void OnMusicSettingChanged()
    {
        if( PlayerDataManager.Instance.playerSettings.MusicEnabled )
        {
            audio.Play();
        }
        else
        {
            audio.Stop();
        }
    }
}
