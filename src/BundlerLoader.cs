/*
 * Loads a Unity asset bundle from a local cache folder and pulls named assets out of it, leaving
 * storage of the results to subclasses through the virtual save hooks. A subclass calls SetURL
 * first, then loadBundleFlow, then loadAssetFlow or loadMainAssetFlow, and finally
 * unloadAssetFlow. All four steps share the m_www download and the m_url set at the start.
 */
using UnityEngine;
using System.Collections;

public class BundlerLoader
{
    protected string CacheFolder
	{
		get 
		{
            return "file:///" + LocalPath.DLCPath;
		}
	}

	public BundlerLoader()
	{
		m_www = null;
	}
 
    public static string StreamingAssetPath
    {
        //Local streaming asset for test only
        get
        {
            return Application.dataPath + "/Raw/";
        }
    }

	public string url
	{
		get {return m_url;}
		set {m_url = value;}
	}

	/// <summary>
	/// A cached bundle that does not exist yet is seeded from the streaming copy, LZMA-decompressed
	/// and flagged to be left out of device backup. If the streaming copy cannot be read, nothing
	/// is written and m_url still points at the absent cache file.
	/// </summary>
	protected void SetURL(string subPath)
	{
		m_url = CacheFolder + subPath;
		// check if already saved, if not use streaming asset
		if(!System.IO.File.Exists(LocalPath.DLCPath + subPath))
		{
			byte[] bytes = null;
			bool save = true;
		    try
		    {
                bytes = System.IO.File.ReadAllBytes(StreamingAssetPath + subPath);
		    }
		    catch(System.Exception)
		    {
		        save = false;
		    }
		    finally
		    {
			    if(save)
			    {
					string savePath = LocalPath.DLCPath + subPath;
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(savePath));
					System.IO.File.WriteAllBytes(savePath, SevenZip.Compression.LZMA.SevenZipHelper.Decompress(bytes));
					UnityEngine.iPhone.SetNoBackupFlag(savePath);
					bytes = null;
					savePath = null;
					System.GC.Collect();
				}
			}
		}
	}
    
	public IEnumerator loadBundleFlow()
	{
		m_www = new WWW(m_url);
		yield return m_www;

		// On error the download is disposed and set to null, so the later flows see no bundle and
		// do nothing.
		if (string.IsNullOrEmpty(m_www.error))
		{
			D.Log("Load asset successfully from " + m_url + "!");
			yield return null;
		}
		else
		{
			D.Warn("Load asset failed from " + m_url + "!" + m_www.error);
			m_www.Dispose();
			m_www = null;
			yield return null;
		}
	}
	
	public IEnumerator loadMainAssetFlow(string key)
	{
		if (m_www == null || m_www.assetBundle == null || m_www.assetBundle.mainAsset == null)
		{
			yield break;
		}	
		
		saveMainAsset(m_www.assetBundle.mainAsset);
		yield return null;
	}
	
	public IEnumerator loadAssetFlow(string key, bool isAsync = false)
	{
		// A key that is not in the bundle only logs a warning, and nothing is saved.
		if (m_www != null && m_www.assetBundle != null && m_www.assetBundle.Contains(key))
		{
			if (isAsync)
			{
				AssetBundleRequest request = m_www.assetBundle.LoadAsync(key, typeof(Object));
				yield return request;
				saveResouce(key, request.asset);
			}
			else
			{
				saveResouce(key, m_www.assetBundle.Load(key));
			}

			yield return null;
		}
		else
		{
			D.Warn("You are trying to load assets that not in the bundle: " + key + " from " + m_url);
		}
	}
	
	public IEnumerator unloadAssetFlow()
	{
		if (m_www != null)
		{
			if (m_www.assetBundle != null)
			{
				// Unload(false) frees the bundle but keeps the objects already loaded from it, so
				// assets handed to the save hooks stay usable.
				m_www.assetBundle.Unload(false);
			}
			m_www.Dispose();
		}
		
		yield return null;
	}
	
	public virtual bool isAssetLoaded(string key)
	{
		return false;
	}
	
	protected virtual void saveResouce(string key, Object asset)
	{
		return;
	}
	
	protected virtual void saveMainAsset(Object asset)
	{
		return;
	}

    public virtual void clear()
    { }

    #region member variables
	protected WWW m_www;
	protected string m_url;
	#endregion
}
