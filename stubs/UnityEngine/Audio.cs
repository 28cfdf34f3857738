// Stand-in for the engine's sound holders: AudioClip, AudioSource, AudioListener. No sound is
// made; a source keeps its settings and reports playing for the clip's length (scaled time).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_length;

		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;

		bool m_playing;
		bool m_paused;
		float m_start;        // Time.time at which the clip position was 0
		float m_pausedPos;
		float m_oneShotEnd = float.NegativeInfinity;

		float ClipLength { get { return clip == null ? 0f : clip.length; } }
		float Rate { get { return pitch == 0f ? 0f : Math.Abs(pitch); } }

		/// <summary>
		/// Unity plays audio on its own clock, unaffected by Time.timeScale; here the end of a clip
		/// follows Time.time, so a non-looping clip can stay playing while the game is slowed or
		/// stopped.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (Time.time < m_oneShotEnd) return true;
				if (!m_playing || m_paused || clip == null) return false;
				return loop || (Time.time - m_start) * Rate < ClipLength;
			}
		}

		public float time
		{
			get
			{
				if (m_paused) return m_pausedPos;
				if (!m_playing) return 0f;
				float pos = Math.Max(0f, (Time.time - m_start) * Rate);
				float len = ClipLength;
				if (len <= 0f) return 0f;
				return loop ? pos % len : Math.Min(pos, len);
			}
			set
			{
				if (m_paused) m_pausedPos = value;
				else m_start = Time.time - (Rate > 0f ? value / Rate : 0f);
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_playing = true;
			m_paused = false;
			m_start = Time.time + delay;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || Rate == 0f) return;
			m_oneShotEnd = Math.Max(m_oneShotEnd, Time.time + clip.length / Rate);
		}

		public void Pause()
		{
			if (!m_playing || m_paused) return;
			m_pausedPos = time;
			m_paused = true;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_oneShotEnd = float.NegativeInfinity;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		/// <summary>
		/// In Unity, setting AudioListener.pause pauses every source; here AudioSource never reads
		/// it, so isPlaying and time go on as before.
		/// </summary>
		public static bool pause;
	}
}
