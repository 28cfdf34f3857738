using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Puts the engine stand-in back to a fresh start with its own data folder for each test (in a folder
// of its own, beside which the storage stand-in keeps its files unless GAME_STORAGE_PATH names a folder).
public abstract class EngineTest : IDisposable
{
	protected const float Frame = 1f / 30f;
	protected readonly string DataPath;

	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	protected EngineTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"), "data");
		UseDataFolder(DataPath);
		EngineLoop.Reset();
	}

	// GAME_DATA_PATH for the game and for the native plugins (which read the process environment, not .NET's copy).
	protected static void UseDataFolder(string path)
	{
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
		setenv("GAME_DATA_PATH", path, 1);
	}

	// Screens get their [SerializeField] objects from the scene or prefab; tests set them this way.
	protected static void Set(object target, string field, object value)
	{
		Member(target.GetType(), field).SetValue(target, value);
	}

	protected static T Get<T>(object target, string field)
	{
		return (T)Member(target.GetType(), field).GetValue(target);
	}

	// Calls a method that the engine or a button message would call (private ones included).
	protected static object Call(object target, string method, params object[] args)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == method && m.GetParameters().Length == args.Length)
					return m.Invoke(target, args);
		}
		throw new MissingMethodException(target.GetType().Name, method);
	}

	// A prefab the game loads by path (Resources.Load). Prefabs are engine content that is not
	// written, so a test puts the one it built where Resources finds it, for that test only.
	protected static void Content(string path, UnityEngine.Object prefab)
	{
		object cache = typeof(Resources).GetField("s_cache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		((Dictionary<string, UnityEngine.Object>)cache)["UnityEngine.Object:" + path] = prefab;
	}

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static FieldInfo Member(Type type, string field)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
				return f;
		}
		throw new MissingFieldException(type.Name, field);
	}

	public virtual void Dispose()
	{
		EngineLoop.Quit();
		EngineLoop.Reset();
		try { Directory.Delete(Path.GetDirectoryName(DataPath), true); } catch (IOException) { }
	}
}
