/*
 * Caches loaded objects in two levels, keyed first by asset name and then by bundle item. An asset
 * name may map to null, which marks it as known but holding nothing. The lookup and count methods
 * treat such an entry as having no items, while doesExist(assetName) and isEmpty(assetName) still
 * report it. Removing the last item of a name removes the name as well.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalAssetCollection
{
	public const string SPLASH_ASSETS	= "g1";
	public const string HUD_ASSETS		= "g2";
	public const string OTHER_ASSETS	= "g3";
	public const string LOCALIZATION	= "g4";
	
	public GlobalAssetCollection()
	{
		m_collection = new Dictionary<string, Dictionary<string, Object>>();
	}

	public Object getAsset(string assetName, string bundleItem)
	{
		if (m_collection.ContainsKey(assetName))
		{
			if (m_collection[assetName] == null)
			{
				return null;
			}
			if (!m_collection[assetName].ContainsKey(bundleItem))
			{
				return null;
			}
			return m_collection[assetName][bundleItem];
		}
		return null;
	}
	
	/// <summary>
	/// Counts asset names, including those marked empty, not the items inside them.
	/// </summary>
	public int getAssetCnt()
	{
		if (m_collection == null)
			return 0;
		
		return m_collection.Count;
	}
	public int getAssetCnt(string assetName)
	{
		if (m_collection == null)
			return 0;
		if (!m_collection.ContainsKey(assetName))
			return 0;
		if (m_collection[assetName] == null)
			return 0;
		
		return m_collection[assetName].Count;
	}
	
	public void remove(string assetName, string bundleItem)
	{
		if (m_collection.ContainsKey(assetName))
		{
			if(m_collection[assetName] != null &&
				m_collection[assetName].ContainsKey(bundleItem))
			{
				UnityEngine.Debug.Log("removing type " + assetName + " " + bundleItem);
				m_collection[assetName][bundleItem] = null;
				m_collection[assetName].Remove(bundleItem);
			}
			// When the name is left with zero items it is dropped entirely, so
			// doesExist(assetName) then returns false.
			if (m_collection[assetName] != null && m_collection[assetName].Count <= 0)
			{
				UnityEngine.Debug.Log("removing unit " + assetName);
				m_collection[assetName] = null;
				m_collection.Remove(assetName);
			}
		}
	}
	
	
	public void remove(string assetName)
	{
		if (m_collection.ContainsKey(assetName))
		{
			m_collection[assetName] = null;
			m_collection.Remove(assetName);
		}
	}
	
	/// <summary>
	/// Replaces any existing item dictionary with null, which discards its items; an absent name is
	/// added in the same empty state.
	/// </summary>
	public void setAssetEmpty(string assetName)
	{
		if (!m_collection.ContainsKey(assetName))
		{
			m_collection.Add(assetName, null);
		}
		else if (m_collection[assetName] != null)
		{
			m_collection[assetName] = null;
		}
	}
	
	/// <summary>
	/// A null asset is ignored, so storing null never creates or clears an entry. An item that
	/// already exists under the same key is overwritten.
	/// </summary>
	public void setAsset(string assetName, string bundleItem, Object asset)
	{
		if (asset == null)
		{
			return;
		}
		
		if (!m_collection.ContainsKey(assetName))
		{
			Dictionary<string, Object> assets = new Dictionary<string, Object>();
			assets.Add(bundleItem, asset);
			m_collection.Add(assetName, assets);
		}
		else if (m_collection[assetName] == null)
		{
			// A name that was marked empty gets a fresh dictionary, which ends its empty state.
			Dictionary<string, Object> assets = new Dictionary<string, Object>();
			assets.Add(bundleItem, asset);
			m_collection[assetName] = assets;
		}
		else if (m_collection[assetName].ContainsKey(bundleItem))
		{
			m_collection[assetName][bundleItem] = asset;
		}
		else
		{
			m_collection[assetName].Add(bundleItem, asset);
		}
	}
	
	public bool isEmpty(string assetName)
	{
		// return true if the asset name exists in the collection
		// but holds no assets
		return m_collection.ContainsKey(assetName) ? m_collection[assetName] == null : false;
	}
	
	public bool doesExist(string assetName, string bundleItem)
	{
		// return true if the asset name exists in the collection
		// and holds the bundle item
		if (m_collection.ContainsKey(assetName) && 
			m_collection[assetName] != null &&
			m_collection[assetName].ContainsKey(bundleItem))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool doesExist(string assetName)
	{
		// return true if the asset name exists in the collection
		if (m_collection.ContainsKey(assetName))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool isEmpty()
	{
		return m_collection == null ? true : m_collection.Count <= 0;
	}
	
	public void clear()
	{
		if (m_collection != null)
		{
			m_collection.Clear();
		}
	}
	
	Dictionary<string, Dictionary<string, Object>> m_collection;
}
