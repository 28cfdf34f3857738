// Stand-in for the engine's animation holders: Animation (legacy clips), AnimationState,
// AnimationClip, AnimationEvent, WrapMode, Animator, AnimatorStateInfo. No curves are applied; states
// keep their play time from Time.time and end when their clip length has passed. Clip events are
// sent in the engine's animation pass of each frame (EngineLoop: after coroutines, before LateUpdate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		internal float m_length;
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

		public WrapMode wrapMode;
		public float length { get { return m_length; } }

		public void AddEvent(AnimationEvent evt)
		{
			m_events.Add(evt);
		}
	}

	// A clip event: at time in the clip, functionName is sent to the scripts on the Animation's object.
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	[Serializable]
	public class AnimationState
	{
		bool m_enabled;
		float m_baseTime;     // state time at m_baseClock
		float m_baseClock;    // Time.time when m_baseTime was taken
		float m_eventTime;    // state time up to which clip events were sent; -1 before the first pass

		string m_name;
		AnimationClip m_clip;
		public float speed = 1f;
		public float weight;
		public WrapMode wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_clip = clip;
			m_name = name;
			wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public string name { get { return m_name; } }
		public AnimationClip clip { get { return m_clip; } }
		public float length { get { return m_clip == null ? 0f : m_clip.length; } }

		bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

		public float time
		{
			get
			{
				float t = m_baseTime;
				if (m_enabled) t += (Time.time - m_baseClock) * speed;
				return Loops ? t : Mathf.Clamp(t, 0f, length);
			}
			set { m_baseTime = value; m_baseClock = Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public bool enabled
		{
			get { return m_enabled && IsRunning; }
			set { m_baseTime = time; m_baseClock = Time.time; m_enabled = value; }
		}

		// A Once/Clamp state stops at its end; looping states run until stopped.
		bool IsRunning
		{
			get
			{
				if (Loops) return true;
				float t = m_baseTime + (Time.time - m_baseClock) * speed;
				return speed >= 0f ? t < length : t > 0f;
			}
		}

		internal void Start() { m_baseTime = 0f; m_baseClock = Time.time; m_enabled = true; weight = 1f; m_eventTime = -1f; }

		// Sends the clip events passed since the last pass; a looping state sends them each cycle.
		internal void SendEvents(GameObject go)
		{
			if (!m_enabled || m_clip == null) return;
			float now = time;
			foreach (AnimationEvent e in m_clip.m_events.ToArray())
				for (float at = e.time; at <= now; at += length)
				{
					if (at > m_eventTime) go.SendMessage(e.functionName);
					if (wrapMode != WrapMode.Loop || length <= 0f) break;
				}
			m_eventTime = now;
		}

		internal void Stop() { m_baseTime = 0f; m_enabled = false; weight = 0f; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();

		WrapMode m_wrapMode;

		public AnimationClip clip;

		// Applies to every state, as in the engine.
		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; foreach (AnimationState s in m_states) s.wrapMode = value; }
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null) m_states.Remove(old);
			m_states.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public int GetClipCount() { return m_states.Count; }

		// Plays the default clip.
		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Starts the named state from the beginning and stops the others; false when there is no such clip.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null) return false;
			foreach (AnimationState s in m_states) if (s != target) s.Stop();
			target.Start();
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (AnimationState s in m_states) s.Stop(); }

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Stop();
		}

		public void Rewind() { foreach (AnimationState s in m_states) s.time = 0f; }

		// Samples the current states; with no curves there is nothing to write.
		public void Sample() { }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

		// The animation pass of a frame: the playing states of enabled Animations on active objects.
		internal static void SendEvents()
		{
			foreach (GameObject go in EngineLoop.s_objects.ToArray())
				foreach (Component c in go.m_components.ToArray())
				{
					Animation anim = c as Animation;
					if ((object)anim != null && anim.m_enabled && Alive(anim) && go.activeInHierarchy)
						foreach (AnimationState s in anim.m_states.ToArray())
							s.SendEvents(go);
				}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_nameHash;
		internal float m_length;
		internal float m_normalizedTime;

		public int nameHash { get { return m_nameHash; } }
		public float length { get { return m_length; } }
		public float normalizedTime { get { return m_normalizedTime; } }

		public bool IsName(string name) { return Animator.StringToHash(name) == m_nameHash; }
	}

	// An Animator without a controller asset: parameters are stored, Play switches the layer's
	// state (an empty state lasts one second, as in the engine), and triggers stay set until reset.
	public class Animator : Behaviour
	{
		class LayerState { public int hash; public float startClock; }

		readonly Dictionary<int, LayerState> m_layers = new Dictionary<int, LayerState>();
		readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_triggers = new HashSet<int>();

		public float speed = 1f;

		// CRC-32 of the UTF-8 name, the hash the engine uses for state and parameter names.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int nameHash) { Play(nameHash, -1, float.NegativeInfinity); }
		public void Play(int nameHash, int layer) { Play(nameHash, layer, float.NegativeInfinity); }

		public void Play(int nameHash, int layer, float normalizedTime)
		{
			LayerState s = Layer(layer < 0 ? 0 : layer);
			float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			s.hash = nameHash;
			s.startClock = Time.time - start / (speed == 0f ? 1f : speed);
		}

		LayerState Layer(int layer)
		{
			LayerState s;
			if (!m_layers.TryGetValue(layer, out s))
			{
				s = new LayerState();
				m_layers[layer] = s;
			}
			return s;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			LayerState s;
			if (m_layers.TryGetValue(layerIndex, out s))
			{
				info.m_nameHash = s.hash;
				info.m_length = 1f;
				info.m_normalizedTime = (Time.time - s.startClock) * speed / info.m_length;
			}
			return info;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_triggers.Remove(id); }

		public void SetBool(string name, bool value) { m_bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id)
		{
			bool b;
			return m_bools.TryGetValue(id, out b) ? b : m_triggers.Contains(id);
		}

		public void SetInteger(string name, int value) { m_ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_ints[id] = value; }
		public int GetInteger(string name)
		{
			int i;
			return m_ints.TryGetValue(StringToHash(name), out i) ? i : 0;
		}

		public void SetFloat(string name, float value) { m_floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_floats[id] = value; }
		public float GetFloat(string name)
		{
			float f;
			return m_floats.TryGetValue(StringToHash(name), out f) ? f : 0f;
		}
	}
}
