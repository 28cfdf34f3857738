// Holds the items of the global asset bundles (g1 splash, g2 HUD, g3 other, g4 localization).
using System.Collections;
using UnityEngine;
using EvbeDor;

/// <summary>
/// Load puts a bundle item here through GlobalBundleLoader; a screen takes what it needs with
/// getAsset and may Clear the bundle once it has applied it.
/// </summary>
public class GlobalAssetService : CSingleton
{
	private GlobalAssetCollection m_assets = new GlobalAssetCollection();

	public IEnumerator Load(string assetName, string key, bool overWrite = false)
	{
		GlobalBundleLoader loader = new GlobalBundleLoader(this, m_assets);
		yield return this.StartTask(loader.loadGlobalResource(assetName, key, overWrite)).UntilDone;
	}

	/// <summary>
	/// Null when the item is not held.
	/// </summary>
	public Object getAsset(string assetName, string bundleItem)
	{
		return m_assets.getAsset(assetName, bundleItem);
	}

	public void Clear(string assetName)
	{
		m_assets.remove(assetName);
	}
}
