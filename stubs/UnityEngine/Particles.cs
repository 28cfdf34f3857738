// Stand-in for the engine's particle holders: ParticleSystem (Shuriken) and the legacy
// ParticleEmitter. Nothing is simulated per particle; a system knows from Time.time whether it
// still plays (loop or duration) and whether particles it emitted are still alive (lifetime).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool loop = true;
		public float duration = 5f;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		public float playbackSpeed = 1f;

		bool m_playing;
		bool m_paused;
		float m_start;
		float m_pausedAt;
		float m_stoppedAt = float.PositiveInfinity;
		float m_clearedAt = float.NegativeInfinity;
		float m_lastDeath = float.NegativeInfinity;

		// Every ParticleSystem comes with its renderer.
		public new Renderer renderer
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				// The renderer is added only when this property is first read, so
				// GetComponent<Renderer> finds none before that, unlike the engine, where a
				// ParticleSystemRenderer comes with the ParticleSystem itself.
				return r != null ? r : gameObject.AddComponent<ParticleSystemRenderer>();
			}
		}

		float Now { get { return m_paused ? m_pausedAt : Time.time; } }

		public bool isPlaying
		{
			get { return m_playing && !m_paused && (loop || (Time.time - m_start) * playbackSpeed < duration); }
		}

		public bool isPaused { get { return m_paused; } }

		public float time { get { return m_playing ? Math.Min((Now - m_start) * playbackSpeed, loop ? float.MaxValue : duration) % duration : 0f; } }

		// Time at which the last particle emitted so far dies.
		float LastDeath
		{
			get
			{
				float death = m_lastDeath;
				if (m_start < m_stoppedAt && enableEmission && emissionRate > 0f)
				{
					float end = Math.Min(Now, m_stoppedAt);
					if (!loop) end = Math.Min(end, m_start + duration / playbackSpeed);
					if (end >= m_start && end >= m_clearedAt) death = Math.Max(death, end + startLifetime);
				}
				return death;
			}
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p.m_paused)
				{
					p.m_start += Time.time - p.m_pausedAt;
					p.m_paused = false;
				}
				else if (!p.isPlaying)
				{
					p.m_lastDeath = p.LastDeath;
					p.m_playing = true;
					p.m_start = Time.time;
					p.m_stoppedAt = float.PositiveInfinity;
				}
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_playing) continue;
				p.m_stoppedAt = p.Now;
				p.m_lastDeath = p.LastDeath;
				p.m_playing = false;
				p.m_paused = false;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_playing || p.m_paused) continue;
				p.m_pausedAt = Time.time;
				p.m_paused = true;
			}
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_clearedAt = p.Now;
				p.m_lastDeath = float.NegativeInfinity;
			}
		}

		public void Emit(int count)
		{
			if (count > 0) m_lastDeath = Math.Max(m_lastDeath, Now + startLifetime);
		}

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.isPlaying || p.m_paused || p.Now < p.LastDeath) return true;
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;

		// Every ParticleEmitter comes with its renderer.
		public new Renderer renderer
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				return r != null ? r : gameObject.AddComponent<ParticleRenderer>();
			}
		}

		// No particles are simulated, so there are none to remove.
		public void ClearParticles() { }
	}
}
