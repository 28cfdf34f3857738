// The HUD's root: which bottom tab is current, the top and bottom bars and the HUD's markers.
using System;
using UnityEngine;

/// <summary>
/// Sits on the HUD root beside HUD (the top bar). HUDService finds it in the scene.
/// </summary>
public class HUDHandler : MonoBehaviour
{
	/// <summary>
	/// The bottom tabs. The fight button is the quest tab, so FightTab and QUEST are other names
	/// of QuestTab.
	/// </summary>
	public enum HUDTabs
	{
		QuestTab = 0,
		FightTab = QuestTab,
		QUEST = QuestTab,
		TeamTab = 1,
		ShopTab = 2,
		BuildTab = 3,
		SocialTab = 4,
		InfoTab = 5,
	}

	public HUDTabs m_current_tab = HUDTabs.QuestTab;
	public HUDTabs m_prev_tab = HUDTabs.QuestTab;

	/// <summary>
	/// Asked before a bottom tab press is handled (a screen may check and save its data first);
	/// a listener that answers false keeps the player where they are.
	/// </summary>
	public event Func<bool> toNavigateOnBottomHudPressed;

	[SerializeField] private GameObject m_topHUD;
	[SerializeField] private GameObject m_bottomHUD;
	[SerializeField] private GameObject m_tutorialNotification;
	[SerializeField] private GameObject m_gachaTutorialNotification;
	[SerializeField] private GameObject m_newEventBundleObject;
	[SerializeField] private GameObject m_inboxIndicator;
	[SerializeField] private UILabel m_inboxCountLabel;

	/// <summary>
	/// True when every listener agrees; the listeners are asked in order and the first refusal
	/// ends the asking.
	/// </summary>
	public bool OnBottomHudPressed()
	{
		if (toNavigateOnBottomHudPressed == null)
		{
			return true;
		}
		foreach (Delegate check in toNavigateOnBottomHudPressed.GetInvocationList())
		{
			if (!((Func<bool>)check)())
			{
				return false;
			}
		}
		return true;
	}

	public void ShowTopHUD(bool show)
	{
		SetActive(m_topHUD, show);
	}

	public void ShowBottomHUD(bool show)
	{
		SetActive(m_bottomHUD, show);
	}

	public void EnableTutorialNotification(bool enable)
	{
		SetActive(m_tutorialNotification, enable);
	}

	public void EnableGachaTutorialNotification(bool enable)
	{
		SetActive(m_gachaTutorialNotification, enable);
	}

	public void EnableNewEventBundleObject(bool enable)
	{
		SetActive(m_newEventBundleObject, enable);
	}

	/// <summary>
	/// The inbox marker shows only while there is unread mail, with the count on it.
	/// </summary>
	public void SetUnreadInboxCount(int count)
	{
		SetActive(m_inboxIndicator, count > 0);
		if (m_inboxCountLabel != null)
		{
			m_inboxCountLabel.text = count.ToString();
		}
	}

	private static void SetActive(GameObject target, bool active)
	{
		if (target != null)
		{
			target.SetActive(active);
		}
	}
}
