// Plays music and sound effects through AudioSource components on the service object.
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// One music track plays at a time on the music channel; effects share a pool of channels. A
/// clip comes from SoundAssetService (sound bundles) when loaded there, else from Resources under
/// Sounds/. Music is heard at PlayerService.MusicVolume, effects at EffectsVolume; a volume of 0
/// mutes. Names are clip names, e.g. "BGM_TITLE" or "SFX_GEM_SWAP".
/// </summary>
public class SoundService : CSingleton
{
	public const string DEFAULT_NORMAL_BATTLE_BGM = "BGM_BATTLE";
	public const string DEFAULT_BOSS_BATTLE_BGM = "BGM_BOSS";

	private class Channel
	{
		public AudioSource source;
		public string name;
		public bool music;
		public bool longVolume;
		public int priority;
		public float volume = 1f;
		public float fade = 1f;
		public float fadeSpeed;
	}

	[SerializeField] private float m_fadeTime = 1f;
	[SerializeField] private int m_maxChannels = 16;

	private List<Channel> m_channels = new List<Channel>();
	private Channel m_music;
	private Dictionary<string, AudioClip> m_resourceClips = new Dictionary<string, AudioClip>();
	private List<string> m_updateQueue = new List<string>();

	/// <summary>
	/// Plays soundName. stopSound, when given, is stopped first. With restart false a sound that
	/// is already playing is left alone. volume scales the channel volume, priority (0 most
	/// important, 256 least) decides which effect gives way when every channel is busy, delay
	/// holds the start, and fadeIn raises the volume from silence over the fade time. Music
	/// (IsBGM) replaces the playing music, at once or with CrossFade; BeatSync keeps its position.
	/// </summary>
	public void Play(string soundName, SoundOpt opt = SoundOpt.None, string stopSound = "", bool restart = true,
		float volume = 1f, float pitch = 1f, int priority = 128, float delay = 0f, bool fadeIn = false)
	{
		if (!string.IsNullOrEmpty(stopSound))
		{
			Stop(stopSound);
		}
		if (!restart && isMusicPlaying(soundName))
		{
			return;
		}
		AudioClip clip = GetClip(soundName);
		if (clip == null)
		{
			D.Warn("Sound not found: " + soundName);
			return;
		}

		bool music = (opt & SoundOpt.IsBGM) != 0;
		Channel channel = FreeChannel(music, priority);
		if (channel == null)
		{
			return;
		}
		float syncTime = -1f;
		if (music)
		{
			Channel old = m_music;
			if (old != null && old != channel)
			{
				if ((opt & SoundOpt.BeatSync) != 0 && old.source.isPlaying)
				{
					syncTime = old.source.time;
				}
				if ((opt & SoundOpt.CrossFade) != 0 && old.source.isPlaying)
				{
					old.fadeSpeed = -1f / m_fadeTime;
					fadeIn = true;
				}
				else
				{
					old.source.Stop();
				}
			}
			m_music = channel;
		}

		channel.name = soundName;
		channel.music = music;
		channel.longVolume = (opt & SoundOpt.LongVolume) != 0;
		channel.priority = priority;
		channel.volume = volume;
		channel.fade = fadeIn ? 0f : 1f;
		channel.fadeSpeed = fadeIn ? 1f / m_fadeTime : 0f;
		channel.source.clip = clip;
		channel.source.loop = (opt & SoundOpt.Loop) != 0;
		channel.source.pitch = pitch;
		ApplyVolume(channel);
		channel.source.PlayDelayed(delay);
		if (syncTime >= 0f && clip.length > 0f)
		{
			channel.source.time = syncTime % clip.length;
		}
	}

	/// <summary>
	/// Queues an effect for this frame's Update; however often a name is queued in one frame, it
	/// plays once (a combo of bursts gives one sound).
	/// </summary>
	public void PlayOnUpdate(string soundName)
	{
		if (!m_updateQueue.Contains(soundName))
		{
			m_updateQueue.Add(soundName);
		}
	}

	public void PlayNormalBattleBGM(string soundName)
	{
		Play(string.IsNullOrEmpty(soundName) ? DEFAULT_NORMAL_BATTLE_BGM : soundName, SoundOpt.BGM | SoundOpt.CrossFade);
	}

	public void PlayBossBattleBGM(string soundName)
	{
		Play(string.IsNullOrEmpty(soundName) ? DEFAULT_BOSS_BATTLE_BGM : soundName, SoundOpt.BGM | SoundOpt.CrossFade);
	}

	/// <summary>
	/// Stops every channel playing soundName, music or effect.
	/// </summary>
	public void Stop(string soundName)
	{
		foreach (Channel channel in m_channels)
		{
			if (channel.name == soundName)
			{
				channel.source.Stop();
				channel.fadeSpeed = 0f;
				if (channel == m_music)
				{
					m_music = null;
				}
			}
		}
	}

	/// <summary>
	/// True while soundName is playing (or waiting out its delay) on any channel.
	/// </summary>
	public bool isMusicPlaying(string soundName)
	{
		foreach (Channel channel in m_channels)
		{
			if (channel.name == soundName && channel.source.isPlaying)
			{
				return true;
			}
		}
		return false;
	}

	public void OnMusicVolumeChanged()
	{
		foreach (Channel channel in m_channels)
		{
			ApplyVolume(channel);
		}
	}

	public void OnSFXVolumeChanged()
	{
		foreach (Channel channel in m_channels)
		{
			ApplyVolume(channel);
		}
	}

	void Update()
	{
		if (m_updateQueue.Count > 0)
		{
			List<string> queued = new List<string>(m_updateQueue);
			m_updateQueue.Clear();
			foreach (string soundName in queued)
			{
				Play(soundName);
			}
		}

		foreach (Channel channel in m_channels)
		{
			if (channel.fadeSpeed == 0f)
			{
				continue;
			}
			channel.fade = Mathf.Clamp01(channel.fade + channel.fadeSpeed * Time.deltaTime);
			if (channel.fade <= 0f)
			{
				channel.fadeSpeed = 0f;
				channel.source.Stop();
			}
			else if (channel.fade >= 1f)
			{
				channel.fadeSpeed = 0f;
			}
			ApplyVolume(channel);
		}
	}

	private void ApplyVolume(Channel channel)
	{
		PlayerService player = Service.Get<PlayerService>();
		float master = channel.music || channel.longVolume ? player.MusicVolume : player.EffectsVolume;
		channel.source.volume = Mathf.Clamp01(channel.volume * channel.fade * master);
		channel.source.mute = master <= 0f;
	}

	/// <summary>
	/// A channel that is silent, a new one while under the limit (music always gets one), or the
	/// playing effect of least importance when it matters no more than this one; else null.
	/// </summary>
	private Channel FreeChannel(bool music, int priority)
	{
		Channel weakest = null;
		foreach (Channel channel in m_channels)
		{
			if (channel == m_music && channel.source.isPlaying)
			{
				continue;
			}
			if (!channel.source.isPlaying)
			{
				return channel;
			}
			if (!channel.music && channel.fadeSpeed >= 0f && (weakest == null || channel.priority > weakest.priority))
			{
				weakest = channel;
			}
		}
		if (music || m_channels.Count < m_maxChannels)
		{
			Channel channel = new Channel();
			channel.source = gameObject.AddComponent<AudioSource>();
			channel.source.playOnAwake = false;
			m_channels.Add(channel);
			return channel;
		}
		if (weakest != null && weakest.priority >= priority)
		{
			weakest.source.Stop();
			return weakest;
		}
		return null;
	}

	private AudioClip GetClip(string soundName)
	{
		if (string.IsNullOrEmpty(soundName))
		{
			return null;
		}
		AudioClip clip = Service.Get<SoundAssetService>().getAsset(soundName, true) as AudioClip;
		if (clip != null)
		{
			return clip;
		}
		if (!m_resourceClips.TryGetValue(soundName, out clip) || clip == null)
		{
			clip = Resources.Load("Sounds/" + soundName, typeof(AudioClip)) as AudioClip;
			m_resourceClips[soundName] = clip;
		}
		return clip;
	}
}
