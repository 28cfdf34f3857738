/*
 * Loads a terrain asset from a bundle named after the terrain key and keeps it in a key-to-object
 * dictionary, which the two-argument constructor lets the caller share. Each call fetches the
 * bundle, loads the asset of the same name only when the key is absent or overWrite is set, and
 * unloads the bundle at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class TerrainBundleLoader : BundlerLoader
{
    public TerrainBundleLoader()
    {
        m_terrain_assets = new Dictionary<string, Object>();
    }

    public TerrainBundleLoader(MonoBehaviour mono, Dictionary<string, Object> terrain_assets)
    {
        m_mono = mono;
        m_terrain_assets = terrain_assets;
    }

    private static readonly string m_folder = "terrain/" + EvbeDor.EvbeDorUtilities.GetDeviceTypeKey() + "/";

    /// <summary>
    /// Overwrites an existing key instead of calling Add, which would throw on a duplicate. m_asset
    /// keeps the most recent asset.
    /// </summary>
    protected override void saveResouce(string key, Object asset)
    {
        m_asset = asset;
        if (m_terrain_assets != null)
        {
            if (m_terrain_assets.ContainsKey(key))
            {
                m_terrain_assets[key] = asset;
            }
            else
            {
                m_terrain_assets.Add(key, asset);
            }
        }
    }

    /// <summary>
    /// When the shared constructor was used, this empties the caller's dictionary. It also resets
    /// the current key and URL.
    /// </summary>
    public override void clear()
    {
        if (m_terrain_assets != null)
        {
            foreach (KeyValuePair<string, Object> pair in m_terrain_assets)
            {
                Object obj = pair.Value;
                obj = null;
            }
            m_terrain_assets.Clear();
        }
        m_terrainKey = string.Empty;
        m_url = string.Empty;
        m_asset = null;
    }

    /// <summary>
    /// The terrain key serves both as the bundle file name and as the asset name inside the bundle.
    /// </summary>
    public IEnumerator loadTerrainResource(string terrainKey, bool overWrite = false, bool bLoadFromStreaming = false)
    {
        m_terrainKey = terrainKey;
        string subPath = m_folder + m_terrainKey;
        SetURL(subPath);

        yield return m_mono.StartTask(loadBundleFlow()).UntilDone;

        if (overWrite || !m_terrain_assets.ContainsKey(m_terrainKey))
        {
            yield return m_mono.StartTask(loadAssetFlow(terrainKey)).UntilDone;
            UnityEngine.Debug.Log("Loading Terrain " + terrainKey);
        }

        yield return m_mono.StartTask(unloadAssetFlow()).UntilDone;
        yield return null;
    }

    protected MonoBehaviour m_mono;

    //asset container
    protected Dictionary<string, Object> m_terrain_assets;

    //current loading terrain
    protected string m_terrainKey;

    //current loading asset
    protected Object m_asset;
}
