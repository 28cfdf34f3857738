// The loaded art of units: for each unit ID, its prefab, thumbnail and circle thumbnail.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyed by unit ID, then by a single UNIT_ASSET_TYPE flag (PREFAB, THUMB or CIRCLE). Where a
/// combined type (NB, ALL) is given, it stands for each flag it contains.
/// </summary>
public class UnitAssetCollection
{
	static readonly UnitBundleLoader.UNIT_ASSET_TYPE[] s_single = {
		UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, UnitBundleLoader.UNIT_ASSET_TYPE.CIRCLE };

	Dictionary<uint, Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object>> m_collection =
		new Dictionary<uint, Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object>>();

	/// <summary>
	/// The asset of the first flag of type that the unit holds, or null.
	/// </summary>
	public Object getAsset(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE type)
	{
		Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object> assets;
		if (!m_collection.TryGetValue(unitID, out assets))
		{
			return null;
		}
		foreach (UnitBundleLoader.UNIT_ASSET_TYPE t in s_single)
		{
			Object asset;
			if ((type & t) != 0 && assets.TryGetValue(t, out asset))
			{
				return asset;
			}
		}
		return null;
	}

	/// <summary>
	/// Null assets (and destroyed objects) are ignored, as the bundle gave nothing.
	/// </summary>
	public void setAsset(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE type, Object asset)
	{
		if (asset == null)
		{
			return;
		}
		Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object> assets;
		if (!m_collection.TryGetValue(unitID, out assets))
		{
			assets = new Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object>();
			m_collection.Add(unitID, assets);
		}
		foreach (UnitBundleLoader.UNIT_ASSET_TYPE t in s_single)
		{
			if ((type & t) != 0)
			{
				assets[t] = asset;
				return;
			}
		}
	}

	/// <summary>
	/// True when the unit holds every flag of type.
	/// </summary>
	public bool doesExist(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE type)
	{
		Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object> assets;
		if (!m_collection.TryGetValue(unitID, out assets))
		{
			return false;
		}
		foreach (UnitBundleLoader.UNIT_ASSET_TYPE t in s_single)
		{
			if ((type & t) != 0 && !assets.ContainsKey(t))
			{
				return false;
			}
		}
		return true;
	}

	public bool doesExist(uint unitID)
	{
		return m_collection.ContainsKey(unitID);
	}

	/// <summary>
	/// Drops the flags of type from the unit, and the unit once it holds nothing.
	/// </summary>
	public void remove(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE type)
	{
		Dictionary<UnitBundleLoader.UNIT_ASSET_TYPE, Object> assets;
		if (!m_collection.TryGetValue(unitID, out assets))
		{
			return;
		}
		foreach (UnitBundleLoader.UNIT_ASSET_TYPE t in s_single)
		{
			if ((type & t) != 0)
			{
				assets.Remove(t);
			}
		}
		if (assets.Count == 0)
		{
			m_collection.Remove(unitID);
		}
	}

	/// <summary>
	/// The number of units held.
	/// </summary>
	public int getAssetCnt()
	{
		return m_collection.Count;
	}

	public List<uint> getAssetKeys()
	{
		return new List<uint>(m_collection.Keys);
	}

	public void clear()
	{
		m_collection.Clear();
	}
}
