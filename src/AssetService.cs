// Loads the game's built-in resources by folder and name, and asset bundles kept on disk.
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

public class AssetService : CSingleton
{
	/// <summary>
	/// Bundles opened by LoadFromBundle and not yet unloaded, by "localPath/name".
	/// </summary>
	private Dictionary<string, Asset> m_bundles = new Dictionary<string, Asset>();

	/// <summary>
	/// Resources.Load of folder/name ("Text" and "localized" give "Text/localized"); an empty
	/// folder loads name alone. Null when there is no such resource.
	/// </summary>
	public Object LoadFromResource(string filePath, string fileName)
	{
		if (!string.IsNullOrEmpty(filePath) && filePath[filePath.Length - 1] != '/')
		{
			filePath = filePath + '/';
		}
		return Resources.Load((filePath ?? string.Empty) + fileName);
	}

	public void UnloadUnusedAssetsFromResource()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Opens LocalPath.TempPath/localPath/bundleName.assetbundle and loads the assets named in
	/// keys. A bundle still open under the same path is unloaded first.
	/// </summary>
	public Asset LoadFromBundle(string localPath, string bundleName, bool isAsync, List<string> keys)
	{
		UnLoadFromBundle(localPath, bundleName);
		string file = LocalPath.TempPath + localPath + "/" + bundleName + ".assetbundle";
		Asset asset = new Asset(this, "file://" + file, keys, isAsync);
		m_bundles[localPath + "/" + bundleName] = asset;
		return asset;
	}

	public void UnLoadFromBundle(string localPath, string bundleName)
	{
		Asset asset;
		if (m_bundles.TryGetValue(localPath + "/" + bundleName, out asset))
		{
			asset.Unload();
			m_bundles.Remove(localPath + "/" + bundleName);
		}
	}

	void OnDestroy()
	{
		foreach (Asset asset in m_bundles.Values)
		{
			asset.Unload();
		}
		m_bundles.Clear();
	}
}
