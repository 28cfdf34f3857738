/*
 * Keeps a cache of loaded sound assets keyed by sound ID and starts coroutine tasks that fill it
 * through SoundBundleLoader. Lookups can take either a raw ID or a name from SOUNDKEYS, which maps
 * names to IDs; unmapped names are looked up as given. Awake must run first because the loaders
 * and lookups read the cache it creates. The two small classes at the end only hold per-sound
 * settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using EvbeDor;

public class SoundAssetService : CSingleton
{
	public Dictionary<string, UnityEngine.Object> sound_assets;
	/// <summary>
	/// Maps readable names to sound IDs for getAsset; Load also uses its values as the IDs to
	/// preload.
	/// </summary>
	public readonly Dictionary<string, string> SOUNDKEYS = new Dictionary<string, string>() 
	{
		{"Ambient_BG_Sound", "s1"}
	};

	void Awake()
	{
		sound_assets = new Dictionary<string, UnityEngine.Object>();
	}

	public UnityEngine.Object getAsset(string key, bool isID = false)
	{
		UnityEngine.Object asset = null;
		string usableKey = key;
		if (!isID && SOUNDKEYS != null && SOUNDKEYS.Count > 0)
		{
			// TryGetValue sets usableKey to null on a miss, so the original key is restored; with
			// isID true the key is always used unchanged.
			if (!SOUNDKEYS.TryGetValue(key, out usableKey))
			{
				usableKey = key;
			}
		}

		if (sound_assets != null)
		{
			sound_assets.TryGetValue(usableKey, out asset);
		}
		// Null when the ID is not cached.
		return asset;
	}

	public void Clear()
	{
		if (sound_assets != null)
		{
			foreach (KeyValuePair<string, UnityEngine.Object> kv in sound_assets)
			{
				UnityEngine.Object asset = kv.Value;
				asset = null;
			}
			// Empties the cache, so later lookups return null until sounds are loaded again.
			sound_assets.Clear();
		}
	}

	public  void Clear(string soundID)
	{
		if (sound_assets != null)
		{
			sound_assets.Remove(soundID);
		}
	}

	public  bool isNotLoaded()
	{
		// True also when the cache was never created.
		return (sound_assets == null || sound_assets.Count == 0)?true:false;
	}

	public  bool isSoundLoaded(string soundID)
	{
		return (sound_assets != null && sound_assets.ContainsKey(soundID))? true:false;
	}

	public List<Task> generateListLoadTask(List<string> soundList)
	{
		List<Task> taskList = new List<Task>();
		foreach (string s in soundList)
		{
			// Each task wraps the same flow as generateSingleFlow, so sounds already cached are
			// skipped.
			taskList.Add(new Task(this, loadSingleSoundFlow(s)));
		}
		return taskList;
	}

	public Task generateSingleFlow(string soundID)
	{
		return new Task(this, loadSingleSoundFlow(soundID));
	}

	public IEnumerator loadSingleSoundFlow(string soundID)
	{
		// The loader is given this service for running coroutines and the shared cache dictionary.
		SoundBundleLoader loader = new SoundBundleLoader(this, this.sound_assets);
		if (!sound_assets.ContainsKey(soundID))
		{
			// Loads only IDs not yet cached and waits until the loader's task finishes.
			yield return this.StartTask(loader.loadSoundResource(soundID)).UntilDone;
		}
		yield return null;
	}

	public IEnumerator loadMultipleSounds(List<string> soundList)
	{
		foreach(string soundID in soundList)
		{
			// Sounds load one after another; each waits for the previous one to finish.
			yield return StartCoroutine(this.loadSingleSoundFlow(soundID));
		}
	}
	
	public UnityEngine.Object LoadFromResource(string filePath, string fileName)
	{
		// Adds a missing trailing slash, e.g. "Sounds" and "hit" load "Sounds/hit"; an empty path
		// loads the file name alone.
		if(filePath != string.Empty && filePath[filePath.Length -1] != '/')
		{
			filePath = filePath + '/';
		}
		return Resources.Load(filePath + fileName);
	}

	public IEnumerator LoadBattleSounds()
	{
		yield return null;
	} //LoadBattleSounds()

	public IEnumerator LoadQuestSounds()
	{
		// Loads the single sound ID "s71" and waits for it to finish.
		yield return this.StartTask(loadSingleSoundFlow("s71")).UntilDone;
	}

	/// <summary>
	/// Starts loading the battle sounds and every sound SOUNDKEYS names, without waiting for them.
	/// </summary>
	public void Load()
	{
		StartCoroutine(LoadBattleSounds());
		StartCoroutine(loadMultipleSounds(new List<string>(SOUNDKEYS.Values)));
	}

	/// <summary>
	/// Starts loading the sounds of monster unit id, bundled under the sound ID "m" + id (unpadded,
	/// like unit bundles: 61 gives "m61"). A cached ID is not reloaded.
	/// </summary>
	public void LoadMonsterSounds(uint id)
	{
		StartCoroutine(loadSingleSoundFlow("m" + id));
	}

	public IEnumerator UnloadBattleSounds()
	{
		yield return null;
	} // UnloadBattleSounds()

	public IEnumerator UnloadQuestSounds()
	{
		yield return null;
	}
}

/// <summary>
/// Per-sound settings object bundling the sound's GameObject, whether it is background music, and
/// its volume.
/// </summary>
public sealed class SoundProperty
{
	public GameObject soundObject;
	public bool isBGM;
	public float volume;
	public SoundProperty(GameObject soundObject, bool isBGM, float volume)
	{
		this.soundObject = soundObject;
		this.isBGM = isBGM;
		this.volume = volume;
	}
}

/// <summary>
/// Plain container of settable properties describing how a sound is played or stopped for an event.
/// </summary>
public sealed class SoundForEvent{
	public SoundForEvent(){
	}

	public int Type{get;set;}
	public string PlaySound{get;set;}
	public string StopSound{get;set;}
	public int Loop{get;set;}
	public float Volume{get;set;}
	public float Pitch{get;set;}
	public int Priority{get;set;}
	public int FadeOut{get;set;}
	public int IsGeneric{get;set;}
}
