/*
 * Destroys its object once the audio source reaches the clip's final sample, or, with ForceDelete
 * set, once DeleteAfterSeconds of TimeManager time have passed.
 */
using UnityEngine;
[RequireComponent( typeof( AudioSource ) )]
public class AudioDestroyOnFinish : MonoBehaviour 
{
	public bool ForceDelete = false;
	public float DeleteAfterSeconds = 2.0f;

    // Update is called once per frame
    void Update()
    {
        if( audio.timeSamples == audio.clip.samples )
        {
            Destroy( gameObject );
        }

		if( ForceDelete )
		{
			DeleteAfterSeconds -= TimeManager.Instance.DeltaTime;
			if( DeleteAfterSeconds < 0 )
			{
				Destroy( gameObject );
			}
		}
    }
}
