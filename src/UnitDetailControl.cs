/*
 * Switches a detail view among three tabs: each handler shows one of the first three m_tabs
 * objects, hides the other two and, when set, re-inits m_boxalpha.
 */
using UnityEngine;

public class UnitDetailControl : MonoBehaviour
{
	/// <summary>
	/// Index 0 is shown by UnitStats, 1 by ActiveSkill and 2 by LeaderSkill.
	/// </summary>
	[SerializeField] private GameObject[] m_tabs;
	[SerializeField] private ChangeAlpha m_boxalpha;

	private void UnitStats()
	{
		m_tabs[0].SetActive(true);
		m_tabs[1].SetActive(false);
		m_tabs[2].SetActive(false);
		
		if(m_boxalpha != null)
		m_boxalpha.Init();
	}

	private void ActiveSkill()
	{
		m_tabs[0].SetActive(false);
		m_tabs[1].SetActive(true);
		m_tabs[2].SetActive(false);
		
		if(m_boxalpha != null)
		m_boxalpha.Init();
	}

	private void LeaderSkill()
	{
		m_tabs[0].SetActive(false);
		m_tabs[1].SetActive(false);
		m_tabs[2].SetActive(true);
		
		if(m_boxalpha != null)
		m_boxalpha.Init();
	}
}
