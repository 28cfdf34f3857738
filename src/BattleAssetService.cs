// Gives the battle its terrain (the 3D background) by terrain key.
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// A terrain is looked up once from Resources under Backgrounds/ and then kept; null when there
/// is none, and the battle falls back to its default terrain.
/// </summary>
public class BattleAssetService : CSingleton
{
	private Dictionary<string, Object> m_terrains = new Dictionary<string, Object>();

	public Object GetTerrainWithKey(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}
		Object terrain;
		if (!m_terrains.TryGetValue(key, out terrain) || terrain == null)
		{
			terrain = Resources.Load("Backgrounds/" + key);
			if (terrain != null)
			{
				m_terrains[key] = terrain;
			}
		}
		return terrain;
	}
}
