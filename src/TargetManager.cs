// The enemy the player has aimed at (tapping an enemy), and the enemies after it in the wave.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Single-target attacks go to the chosen enemy first. GetTargetWithOffset counts on from it through
/// the current wave and wraps around: with enemies A, B, C and B chosen, offset 1 is C and offset 2
/// is A. Without a chosen enemy the count starts at the wave's first enemy.
/// </summary>
public class TargetManager : MonoBehaviour
{
	public GameObject crossHair;

	private EnemyController m_target;
	private WaveManager m_waveManager;

	private List<EnemyController> Wave
	{
		get
		{
			if (m_waveManager == null)
			{
				m_waveManager = FindObjectOfType(typeof(WaveManager)) as WaveManager;
			}
			return m_waveManager != null ? m_waveManager.CurrentWave : new List<EnemyController>();
		}
	}

	public int TargetCount
	{
		get { return Wave.Count; }
	}

	/// <summary>Only a living enemy of the current wave can be chosen.</summary>
	public void SetAsNextTarget(GameObject enemy)
	{
		EnemyController e = enemy != null ? enemy.GetComponent<EnemyController>() : null;
		if (e == null || !e.IsAlive() || !Wave.Contains(e))
		{
			return;
		}
		m_target = e;
		if (crossHair != null)
		{
			crossHair.SetActive(true);
			crossHair.transform.position = enemy.transform.position;
		}
	}

	/// <summary>The chosen enemy while it lives and is on the field; null otherwise.</summary>
	public GameObject GetNextTarget()
	{
		if (m_target == null || !m_target.IsAlive() || !m_target.gameObject.activeInHierarchy || !Wave.Contains(m_target))
		{
			m_target = null;
			if (crossHair != null)
			{
				crossHair.SetActive(false);
			}
			return null;
		}
		return m_target.gameObject;
	}

	public GameObject GetTargetWithOffset(int offset)
	{
		List<EnemyController> wave = Wave;
		if (wave.Count == 0)
		{
			return null;
		}
		int start = m_target != null ? Mathf.Max(0, wave.IndexOf(m_target)) : 0;
		int index = ((start + offset) % wave.Count + wave.Count) % wave.Count;
		return wave[index] != null ? wave[index].gameObject : null;
	}
}
