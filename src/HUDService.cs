// Drives the HUD of the current scene: showing its bars, the tabs, the title, locks and markers.
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// The HUD comes with the scene: the HUDHandler (with HUD beside it) is found there, and the
/// bottom bar (BottomHUDButton) and the squad frame (UnitSetTeamDisplay) register themselves.
/// Calls made while a part is missing do nothing for that part.
/// </summary>
public class HUDService : CSingleton
{
	public enum HUDType
	{
		Top,
		Bottom,
		Both,
	}

	/// <summary>
	/// Raised when the HUD goes back to the quest tab, so the bottom bar highlights it.
	/// </summary>
	public static event GalnovoAction UPDATETAB;

	private HUDHandler m_handler;
	private BottomHUDButton m_bottom;
	private UnitSetTeamDisplay m_squad;
	private HashSet<string> m_locks = new HashSet<string>();

	public HUDHandler GetHandler()
	{
		if (m_handler == null)
		{
			m_handler = FindObjectOfType(typeof(HUDHandler)) as HUDHandler;
		}
		return m_handler;
	}

	private HUD GetHUD()
	{
		HUDHandler handler = GetHandler();
		return handler == null ? null : handler.GetComponent<HUD>();
	}

	public void InitBottomHandler(BottomHUDButton bottom)
	{
		m_bottom = bottom;
	}

	public void InitSquadHandler(UnitSetTeamDisplay squad)
	{
		m_squad = squad;
	}

	public void OpenHUD(bool enable = true, HUDType hudType = HUDType.Both)
	{
		HUDHandler handler = GetHandler();
		if (handler == null)
		{
			return;
		}
		if (hudType != HUDType.Bottom)
		{
			handler.ShowTopHUD(enable);
		}
		if (hudType != HUDType.Top)
		{
			handler.ShowBottomHUD(enable);
		}
	}

	/// <summary>
	/// Redraws the top bar from the player: level, experience, energy and both currencies.
	/// </summary>
	public void RefreshHUD()
	{
		HUD hud = GetHUD();
		if (hud != null)
		{
			hud.RefreshHUD();
		}
	}

	public void SetHUDTitle(string title)
	{
		HUD hud = GetHUD();
		if (hud != null)
		{
			hud.SetTitle(title);
		}
	}

	public void SetPremiumCurrencyLabel(int amount)
	{
		HUD hud = GetHUD();
		if (hud != null)
		{
			hud.CurrentPremiumCurrencyAmount = amount;
		}
	}

	/// <summary>
	/// While any key holds a lock, bottom tab presses are ignored. Each key locks once; Unlock of
	/// a key releases it.
	/// </summary>
	public void Lock(string key)
	{
		m_locks.Add(key);
	}

	public void Unlock(string key)
	{
		m_locks.Remove(key);
	}

	public bool IsLocked()
	{
		return m_locks.Count > 0;
	}

	/// <summary>
	/// Shows or hides the whole squad frame; it rebuilds its figures when shown again.
	/// </summary>
	public void ShowSquadFrame(bool show)
	{
		if (m_squad != null)
		{
			m_squad.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Switches the squad frame's contents on or off, leaving the frame object itself alone.
	/// </summary>
	public void EnableSquadFrame(bool enable)
	{
		if (m_squad != null)
		{
			m_squad.EnableSquadFrame(enable);
		}
	}

	/// <summary>
	/// The team screen pulls the squad frame down (its slots then take presses); leaving it pushes
	/// the frame back up.
	/// </summary>
	public void ShowTeamScene(bool show)
	{
		if (m_squad != null && m_squad.gameObject.activeInHierarchy)
		{
			m_squad.MoveSlider(!show);
		}
	}

	public void TriggerQuest()
	{
		if (m_bottom != null)
		{
			m_bottom.TriggerQuest();
		}
	}

	public void TriggerShop()
	{
		if (m_bottom != null)
		{
			m_bottom.TriggerShop();
		}
	}

	public void TriggerInfo()
	{
		if (m_bottom != null)
		{
			m_bottom.TriggerInfo();
		}
	}

	public void ChangeTab(HUDHandler.HUDTabs tab)
	{
		if (m_bottom != null)
		{
			m_bottom.ChangeTab(tab);
		}
		else if (GetHandler() != null)
		{
			GetHandler().m_current_tab = tab;
		}
	}

	/// <summary>
	/// Makes the quest tab current with its title and raises UPDATETAB; the caller closes the
	/// screen it leaves.
	/// </summary>
	public void BackToQuest()
	{
		HUDHandler handler = GetHandler();
		if (handler != null)
		{
			handler.m_current_tab = HUDHandler.HUDTabs.QuestTab;
		}
		SetHUDTitle(Text.Get("HUD_FIGHT"));
		UPDATETAB.InvokeEvent();
	}

	public void UpdateUnreadInboxCount()
	{
		HUDHandler handler = GetHandler();
		if (handler != null)
		{
			handler.SetUnreadInboxCount(Service.Get<InboxService>().GetUnreadInboxCount());
		}
	}

	public void EnableTutorialNotification(bool enable)
	{
		if (GetHandler() != null)
		{
			GetHandler().EnableTutorialNotification(enable);
		}
	}

	public void EnableGachaTutorialNotification(bool enable)
	{
		if (GetHandler() != null)
		{
			GetHandler().EnableGachaTutorialNotification(enable);
		}
	}

	public void EnableNewEventBundleObject(bool enable)
	{
		if (GetHandler() != null)
		{
			GetHandler().EnableNewEventBundleObject(enable);
		}
	}
}
