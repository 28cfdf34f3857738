// An asset bundle opened from a file, with the named assets loaded out of it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// Loading starts when the Asset is made; yield UntilDone, then read Values by asset name. A
/// missing file or an asset the bundle lacks leaves that name out of Values. Unload releases the
/// bundle but keeps the loaded objects.
/// </summary>
public class Asset
{
	private Task m_task;
	private WWW m_www;
	private AssetBundle m_bundle;
	private Dictionary<string, Object> m_values = new Dictionary<string, Object>();

	public Asset(MonoBehaviour runner, string url, List<string> keys, bool isAsync)
	{
		m_task = Task.Create(runner, LoadFlow(url, keys, isAsync), true);
	}

	public Dictionary<string, Object> Values
	{
		get { return m_values; }
	}

	public Coroutine UntilDone
	{
		get { return m_task.UntilDone; }
	}

	private IEnumerator LoadFlow(string url, List<string> keys, bool isAsync)
	{
		m_www = new WWW(url);
		yield return m_www;
		if (!string.IsNullOrEmpty(m_www.error) || m_www.assetBundle == null)
		{
			D.Warn("Bundle failed to load from " + url + " " + m_www.error);
			yield break;
		}
		m_bundle = m_www.assetBundle;
		foreach (string key in keys)
		{
			if (!m_bundle.Contains(key))
			{
				D.Warn("Asset " + key + " is not in " + url);
				continue;
			}
			if (isAsync)
			{
				AssetBundleRequest request = m_bundle.LoadAsync(key, typeof(Object));
				yield return request;
				m_values[key] = request.asset;
			}
			else
			{
				m_values[key] = m_bundle.Load(key);
			}
		}
	}

	public void Unload()
	{
		m_task.Kill();
		if (m_bundle != null)
		{
			m_bundle.Unload(false);
			m_bundle = null;
		}
		if (m_www != null)
		{
			m_www.Dispose();
			m_www = null;
		}
	}
}
