/*
 * Loads a sound from a bundle named after the sound ID and stores it in a dictionary keyed by that
 * ID; the two-argument constructor lets the caller share that dictionary. Each call fetches the
 * bundle first, loads the asset only when the ID is missing or overWrite is set, and then unloads
 * the bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class SoundBundleLoader : BundlerLoader
{
    public SoundBundleLoader()
	{
        m_sound_assets = new Dictionary<string, Object>();
	}
	
    public SoundBundleLoader(MonoBehaviour mono, Dictionary<string, Object> sound_assets)
	{
		m_mono		= mono;
        m_sound_assets = sound_assets;
	}
	
    private static readonly string m_folder = "sounds/" + EvbeDor.EvbeDorUtilities.GetDeviceTypeKey() + "/";

	/// <summary>
	/// Also keeps the last saved asset in m_asset. An existing entry is replaced rather than added
	/// again, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	protected override void saveResouce(string key, Object asset)
    {
        m_asset = asset;
        if (m_sound_assets != null)
        {
            if (m_sound_assets.ContainsKey(key))
            {
                m_sound_assets[key] = asset;
            }
            else
            {
                m_sound_assets.Add(key, asset);
            }
        }
	}

    /// <summary>
    /// Clearing empties the dictionary itself, so when the shared constructor was used the caller's
    /// dictionary is emptied too.
    /// </summary>
    public override void clear()
    {
        if (m_sound_assets != null)
        {
            foreach (KeyValuePair<string, Object> pair in m_sound_assets)
            {
                Object obj = pair.Value;
                obj = null;
            }
            m_sound_assets.Clear();
        }
        m_soundID = string.Empty;
        m_url = string.Empty;
        m_asset = null;
    }
	
    public IEnumerator loadSoundResource(string soundID, bool overWrite = false, bool bLoadFromStreaming = false)
	{
        m_soundID = soundID;
        string subPath = m_folder + m_soundID;
        SetURL(subPath);

		yield return m_mono.StartTask(loadBundleFlow()).UntilDone;

        if (overWrite || !m_sound_assets.ContainsKey(m_soundID))
		{
			yield return m_mono.StartTask(loadAssetFlow(soundID)).UntilDone;
            UnityEngine.Debug.Log("Loading Sound " + soundID);
		}
		
        yield return m_mono.StartTask(unloadAssetFlow()).UntilDone;
		yield return null;
	}

    protected MonoBehaviour m_mono;
	
    //asset container
    protected Dictionary<string, Object> m_sound_assets;

    //current loading sound
    protected string m_soundID;

    //current loading asset
    protected Object m_asset;
}
