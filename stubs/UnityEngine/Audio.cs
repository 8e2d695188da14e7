// Stand-in for the Unity engine: silent audio. A source plays, pauses, stops and loops, and its
// timeSamples advance with the frame time at the clip's frequency; nothing is heard.
namespace UnityEngine
{
	/// <summary>A placeholder clip: one second at 44100 Hz.</summary>
	public class AudioClip : Object
	{
		public int samples { get { return 44100; } }
		public int frequency { get { return 44100; } }
		public float length { get { return (float)samples / frequency; } }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_MinDistance = 1;
		bool playing, paused;
		float position;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public bool isPlaying { get { return playing; } }
		public int timeSamples { get { return (int)position; } set { position = value; } }

		internal override void OnEngineAwake()
		{
			if (m_PlayOnAwake && m_Clip is not null) Play();
		}

		/// <summary>Starts the clip from its beginning, or goes on from where Pause left it.</summary>
		public void Play()
		{
			Check();
			if (!paused) position = 0;
			playing = m_Clip is not null;
			paused = false;
		}

		public void Pause()
		{
			Check();
			if (playing) paused = true;
			playing = false;
		}

		public void Stop()
		{
			Check();
			playing = paused = false;
			position = 0;
		}

		/// <summary>Silent: a one-shot leaves the source's own clip and position alone.</summary>
		public void PlayOneShot(AudioClip clip) { Check(); }

		internal void Advance(float seconds)
		{
			if (!playing || !Enabled || m_Clip is null) return;
			position += m_Clip.frequency * seconds;
			if (position < m_Clip.samples) return;
			if (m_Loop)
			{
				position -= m_Clip.samples;
			}
			else
			{
				position = m_Clip.samples;
				playing = false;
			}
		}
	}
}
