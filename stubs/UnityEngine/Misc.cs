// Stand-in for UnityEngine.Debug, Input, KeyCode, Screen, SystemInfo, Social, iPhone and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	// Each message goes to the console (when echo is on), to the logged event and to history
	// ("Log: …", "Warning: …", "Error: …", "Exception: …"), which keeps the last 10000 entries.
	public static class Debug
	{
		public static event Action<LogType, string> logged;
		public static readonly List<string> history = new List<string>();
		public static bool echo = true;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type + ": " + text;
			lock (history)
			{
				if (history.Count >= 10000) history.RemoveRange(0, 5000);
				history.Add(line);
			}
			if (echo) Console.WriteLine(line);
			Action<LogType, string> handler = logged;
			if (handler != null) handler(type, text);
		}
	}

	public enum KeyCode
	{
		Escape = 27,
		Menu = 319
	}

	// No keyboard, mouse or touch here: no key or button is ever down.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return false;
		}
	}

	// The screen of the device the game was made for (640x1136); a host or test may change it.
	public static class Screen
	{
		static int s_width = 640, s_height = 1136;

		public static int width
		{
			get { return s_width; }
			set { s_width = value; }
		}

		public static int height
		{
			get { return s_height; }
			set { s_height = value; }
		}

		internal static void Reset()
		{
			s_width = 640;
			s_height = 1136;
		}
	}

	// Describes this machine; the unique identifier is made once and kept in the data folder.
	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC (" + RuntimeInformation.OSArchitecture + ")"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	// No Game Center here: the local user never signs in and scores are not sent.
	public static class Social
	{
		static readonly SocialPlatforms.ILocalUser s_user = new LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return s_user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public static void ShowLeaderboardUI()
		{
		}

		sealed class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				if (callback != null) callback(false);
			}
		}
	}

	public enum iPhoneGeneration
	{
		Unknown = 0,
		iPhone = 1,
		iPhone3G = 2,
		iPhone3GS = 3,
		iPodTouch1Gen = 4,
		iPodTouch2Gen = 5,
		iPodTouch3Gen = 6,
		iPad1Gen = 7,
		iPhone4 = 8,
		iPodTouch4Gen = 9
	}

	// Not an iOS device: the generation is Unknown, and files have no backup flag to set.
	public static class iPhone
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }

		public static void SetNoBackupFlag(string path)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
