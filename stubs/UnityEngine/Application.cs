// Stand-in for UnityEngine.Application, Resources, TextAsset, PlayerPrefs and AssetBundle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		static readonly List<string> s_levels = new List<string>();
		static int s_targetFrameRate = -1;
		static int s_loadedLevel;
		static string s_loadedLevelName = "";

		// GAME_DATA_PATH, or "data" under the working directory; created when asked for.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "data");
				p = Path.GetFullPath(p).TrimEnd('/', '\\');
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		// The folder of the player's data beside the running assemblies.
		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
		}

		// The game's native layer is the iOS one.
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }

		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set { s_targetFrameRate = value; }
		}

		public static bool isPlaying { get { return true; } }

		// The index of a level is the order in which its name was first loaded (no build settings here).
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }

		// The load takes effect at the start of the next frame: every object not kept by
		// DontDestroyOnLoad is destroyed, the name recorded, OnLevelWasLoaded sent; then isDone.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.QueueLevelLoad(levelName, op);
			return op;
		}

		internal static int SetLoadedLevel(string name)
		{
			if (!s_levels.Contains(name)) s_levels.Add(name);
			s_loadedLevel = s_levels.IndexOf(name);
			s_loadedLevelName = name;
			return s_loadedLevel;
		}

		internal static void Reset()
		{
			s_levels.Clear();
			s_loadedLevel = 0;
			s_loadedLevelName = "";
			s_targetFrameRate = -1;
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	// Loads from the folder "Resources" beside the running assemblies (src/Resources copied there).
	// The rule, since the game's art, sounds and prefabs are not here:
	// - a file at the path (any extension) gives a TextAsset when the asked type allows one
	//   (untyped Load, Object or TextAsset);
	// - a load typed as an art asset (Texture, Texture2D, Material, AudioClip, Font…: any Object
	//   type but GameObject, components and TextAsset) gives a blank placeholder of that type;
	// - anything else gives null, as the engine does for a missing resource. So an untyped Load of a
	//   missing path is null, also where the caller then casts to Texture (UnitEvolveMatAnim relies on
	//   that to fall back), and prefab loads are null.
	// The same path and type give the same object each time, as in the engine.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string key = systemTypeInstance.FullName + ":" + path;
			Object found;
			if (s_cache.TryGetValue(key, out found) && Object.Alive(found)) return found;
			found = null;
			string file = FindFile(path);
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset asset = new TextAsset();
				asset.m_bytes = File.ReadAllBytes(file);
				asset.m_name = Path.GetFileNameWithoutExtension(file);
				found = asset;
			}
			else if (IsArt(systemTypeInstance))
			{
				found = Placeholder(systemTypeInstance);
				found.m_name = Path.GetFileName(path);
			}
			if (found != null) s_cache[key] = found;
			return found;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}

		// A texture is a Texture2D, as in the engine; otherwise the type's constructor with the fewest
		// parameters, given default values.
		static Object Placeholder(Type t)
		{
			if (t.IsAssignableFrom(typeof(Texture2D))) t = typeof(Texture2D);
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
			if (best == null) return (Object)RuntimeHelpers.GetUninitializedObject(t);
			ParameterInfo[] ps = best.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
			return (Object)best.Invoke(args);
		}

		static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(GameObject)
				&& t != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(t);
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
			if (File.Exists(full)) return full;
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta"))
					return f;
			return null;
		}

		internal static void Reset()
		{
			s_cache.Clear();
		}
	}

	// Kept in persistentDataPath/PlayerPrefs.json; written by Save (and EngineLoop.Quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_file;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_values == null || file != s_file)
				{
					s_file = file;
					s_values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
						: new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		static string Get(string key, string kind)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(kind.Length) : null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "i:");
			return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "f:");
			return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			if (s_values == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(s_file));
			File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
		}

		internal static void Reset()
		{
			s_values = null;
			s_file = null;
		}
	}

	// No bundle content exists here: a downloaded bundle holds nothing.
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }

		public bool Contains(string name)
		{
			return false;
		}

		public Object Load(string name)
		{
			return null;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_done = true;
			return r;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_destroyed = true;
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}
}
