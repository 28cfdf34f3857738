// Stand-in for the engine's player loop: the frame step, script messages, coroutines, Destroy, level loads, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	// The one entry point that drives the engine: the host and tests call Step for each frame.
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_levelLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// Native plugins can message objects (UnitySendMessage) from the engine's first use on.
		static EngineLoop()
		{
			NativeMessages.Register();
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float next, rate;
			public bool cancelled;
		}

		// Raised when a level load takes effect, after the old level's objects are destroyed and
		// before OnLevelWasLoaded: no level content exists here, so a host or test may build the
		// level's objects in this handler. Reset clears the handlers.
		public static event Action<string> levelLoading;

		// When true, Step keeps frames from running faster than deltaTime of wall-clock time, so that
		// waits the game counts in frame time (request timeouts) match real time. The host sets it.
		public static bool realTime;
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static double s_lastFrame;

		// One frame: native plugins' messages, pending level loads, Start, Update, InvokeRepeating,
		// coroutines, clip events, LateUpdate, WaitForEndOfFrame coroutines, then Destroy takes effect.
		public static void Step(float deltaTime)
		{
			if (realTime)
			{
				double wait = s_lastFrame + deltaTime - s_clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			s_lastFrame = s_clock.Elapsed.TotalSeconds;
			Time.Advance(deltaTime);
			NativeMessages.Deliver();
			while (s_levelLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = s_levelLoads[0];
				s_levelLoads.RemoveAt(0);
				LoadLevel(load.Key, load.Value);
			}
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_started || !Runs(mb)) continue;
				mb.m_started = true;
				object r;
				if (Send(mb, "Start", null, out r) && r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, null);
			}
			foreach (MonoBehaviour mb in list)
				if (mb.m_started && Runs(mb)) Send(mb, "Update", null);
			RunInvokes();
			ResumeCoroutines(false);
			Animation.SendEvents();
			foreach (MonoBehaviour mb in list)
				if (mb.m_started && Runs(mb)) Send(mb, "LateUpdate", null);
			ResumeCoroutines(true);
			List<KeyValuePair<Object, float>> due = s_destroys.FindAll(d => d.Value <= Time.time);
			s_destroys.RemoveAll(d => d.Value <= Time.time);
			foreach (KeyValuePair<Object, float> d in due)
				DestroyNow(d.Key);
		}

		public static void Step(int frames, float deltaTime)
		{
			for (int i = 0; i < frames; i++)
				Step(deltaTime);
		}

		// Steps frames until the condition holds (checked before each frame); false when maxFrames
		// frames passed without it.
		public static bool StepUntil(Func<bool> condition, float deltaTime, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step(deltaTime);
			}
			return condition();
		}

		// The device sent the game to the background (true) or back (false).
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		// The application quits: OnApplicationQuit to every script, PlayerPrefs saved.
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// For tests: destroys every object, drops coroutines, invokes, pending destroys and loads and
		// native plugins' undelivered messages, sets Time back to 0 and forgets the level, the cached
		// resources and PlayerPrefs (they are read again from the data folder), the log history and
		// the screen size.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if ((object)go.m_transform.m_parent == null) DestroyNow(go);
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_levelLoads.Clear();
			NativeMessages.Clear();
			levelLoading = null;
			realTime = false;
			Time.Reset();
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Screen.Reset();
			Debug.history.Clear();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return mb.m_awoken && mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy;
		}

		static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Send(mb, message, arg);
		}

		// ---- messages ----

		// The method of that name declared on the script's class or a base class (any access); one
		// with a parameter is preferred when an argument is given.
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			Dictionary<string, MethodInfo> known;
			if (!s_methods.TryGetValue(type, out known)) s_methods[type] = known = new Dictionary<string, MethodInfo>();
			string key = args == 0 ? name : name + "/1";
			MethodInfo found;
			if (known.TryGetValue(key, out found)) return found;
			MethodInfo other = null;
			for (Type k = type; k != null && found == null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if (m.GetParameters().Length == args) { found = m; break; }
					if (other == null) other = m;
				}
			found = found ?? other;
			known[key] = found;
			return found;
		}

		internal static bool Send(MonoBehaviour target, string message, object arg)
		{
			object result;
			return Send(target, message, arg, out result);
		}

		// Calls the message if the script has it; an exception is logged and the frame goes on.
		internal static bool Send(MonoBehaviour target, string message, object arg, out object result)
		{
			result = null;
			MethodInfo m = FindMethod(target.GetType(), message, arg != null ? 1 : 0);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name);
				if (t != null)
				{
					s_types[name] = t;
					break;
				}
			}
			return t;
		}

		// ---- components and activation ----

		internal static Component Attach(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Send(mb, "Awake", null);
			}
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
		}

		// The object (and the children that follow it) became active or inactive in the hierarchy:
		// Awake on first activation, OnEnable/OnDisable, and deactivation stops coroutines.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (go.activeInHierarchy != active) return;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				if (active) Wake(mb);
				else
				{
					if (mb.m_awoken && mb.m_enabled) Send(mb, "OnDisable", null);
					StopCoroutines(mb, null);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) ActivationChanged(child.m_gameObject, active);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (!Object.Alive(obj)) return;
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		// OnDisable, then OnDestroy on scripts that were awake; then the objects read as null.
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				if (go.activeInHierarchy)
				{
					go.m_activeSelf = false;
					ActivationChanged(go, false);
				}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						DestroyComponent(c, false);
				foreach (GameObject g in tree)
				{
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				if ((object)go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if ((object)comp != null)
				DestroyComponent(comp, true);
			else
				obj.m_destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.m_gameObject, tree);
		}

		static void DestroyComponent(Component c, bool disable)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !mb.m_destroyed)
			{
				if (disable && mb.m_awoken && mb.m_enabled && mb.m_gameObject.activeInHierarchy) Send(mb, "OnDisable", null);
				if (mb.m_awoken) Send(mb, "OnDestroy", null);
				StopCoroutines(mb, null);
				CancelInvokes(mb, null);
				s_behaviours.Remove(mb);
			}
			if (!(c is Transform)) c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}

		// ---- levels ----

		internal static void QueueLevelLoad(string name, AsyncOperation op)
		{
			s_levelLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
		}

		static void LoadLevel(string name, AsyncOperation op)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && (object)go.m_transform.m_parent == null && !go.m_keepOnLoad) DestroyNow(go);
			int index = Application.SetLoadedLevel(name);
			if (levelLoading != null)
			{
				try
				{
					levelLoading(name);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			SendToAll("OnLevelWasLoaded", index);
			op.m_done = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			if (!Object.Alive(owner) || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, name);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the routine to its next yield and notes what it waits for. A yielded IEnumerator runs
		// as a nested coroutine; one that throws or ends resumes the coroutines waiting for it.
		static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.m_done) return;
			if (!more)
			{
				co.m_done = true;
				foreach (Coroutine waiting in s_coroutines.ToArray())
					if (!waiting.m_done && waiting.m_wait == co) Advance(waiting);
				return;
			}
			object y = co.m_routine.Current;
			co.m_waitFrame = Time.frameCount;
			if (y is IEnumerator) y = StartCoroutine(co.m_owner, (IEnumerator)y, null);
			if (y is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)y).m_seconds;
			co.m_wait = y;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (co.m_waitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_waitUntil;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && Ready(co, endOfFrame)) Advance(co);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == (object)owner && (name == null || co.m_name == name)) co.m_done = true;
		}

		// ---- InvokeRepeating ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.method = method;
			inv.next = Time.time + time;
			inv.rate = rate;
			s_invokes.Add(inv);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (Invocation inv in s_invokes)
				if (inv.owner == (object)owner && (method == null || inv.method == method)) inv.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (inv.cancelled || Time.time < inv.next) continue;
				if (inv.rate > 0f) inv.next += inv.rate;
				else inv.cancelled = true;
				if (inv.owner.m_awoken && !inv.owner.m_destroyed && inv.owner.m_gameObject.activeInHierarchy)
					Send(inv.owner, inv.method, null);
			}
			s_invokes.RemoveAll(i => i.cancelled);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// No physics step here: resumes on the next frame.
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_name;
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			m_owner = owner;
			m_routine = routine;
			m_name = name;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
	}

	// Frame time, advanced by EngineLoop.Step; realtimeSinceStartup is the sum of the unscaled steps.
	public static class Time
	{
		static float s_deltaTime, s_time, s_realtime, s_timeScale = 1f;
		static int s_frameCount;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}

		internal static void Advance(float dt)
		{
			s_frameCount++;
			s_deltaTime = dt * s_timeScale;
			s_time += s_deltaTime;
			s_realtime += dt;
		}

		internal static void Reset()
		{
			s_deltaTime = s_time = s_realtime = 0f;
			s_timeScale = 1f;
			s_frameCount = 0;
		}
	}
}
