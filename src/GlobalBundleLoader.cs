/*
 * Loads one named item from a global asset bundle and stores it in a GlobalAssetCollection under
 * the bundle's name. The item is fetched only when it is not cached yet or overWrite is set, and
 * the bundle is unloaded afterwards either way. m_mono runs each step and is set only by the
 * two-argument constructor.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class GlobalBundleLoader : BundlerLoader
{
	public GlobalBundleLoader()
	{
		m_assets = new GlobalAssetCollection();
	}
	
	public GlobalBundleLoader(MonoBehaviour mono, GlobalAssetCollection assets)
	{
		m_mono		= mono;
		m_assets	= assets;
	}
	
    private static readonly string m_folder = "global_assets/" + EvbeDor.EvbeDorUtilities .GetDeviceTypeKey() + "/";
	
	protected override void saveResouce(string key, Object asset)
	{
		m_assets.setAsset(m_assetName, key, asset);
	}

	public override void clear()
	{
		m_url = string.Empty;
		m_assets.clear();
	}
	
	public IEnumerator loadGlobalResource(string assetName, string key, bool overWrite = false)
	{
		// Set before loading, so that saveResouce files the item under this bundle name.
		m_assetName		= assetName;
		string subPath	= m_folder + m_assetName;
		
		SetURL(subPath);

        yield return m_mono.StartTask(loadBundleFlow()).UntilDone;

		if (overWrite || !m_assets.doesExist(assetName, key))
		{
            yield return m_mono.StartTask(loadAssetFlow(key)).UntilDone;
            UnityEngine.Debug.Log("Loading Global Asset " + m_assetName + ", " + key);
		}
		
        yield return m_mono.StartTask(unloadAssetFlow()).UntilDone;
		yield return null;
	}
	
	protected MonoBehaviour m_mono;
	protected GlobalAssetCollection m_assets;
	protected string m_assetName;
}
