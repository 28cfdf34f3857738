// The inbox page: the list of mail and, over it, one mail's details.
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// Each mail is a copy of m_itemTemplate (an InboxObjectScript, kept hidden) under
/// m_listContainer, m_itemHeight apart downward. A mail's detail button opens InboxDetails in
/// place of the list; its close button, a player mail's claim, or back returns to the list, which
/// is rebuilt (claimed player mail leaves it). Back on the list closes the inbox.
/// </summary>
public class InboxScene : MonoBehaviour
{
	[SerializeField] private GameObject m_listPage;
	[SerializeField] private GameObject m_listContainer;
	[SerializeField] private InboxObjectScript m_itemTemplate;
	[SerializeField] private float m_itemHeight = 110f;
	[SerializeField] private InboxDetails m_details;
	[SerializeField] private GameObject m_backButton;

	private List<GameObject> m_items = new List<GameObject>();

	void OnEnable()
	{
		InboxObjectScript.OnInboxDetailButtonClicked += OnDetailButtonClicked;
		InboxDetails.OnInboxDetailCloseButtonClicked += OnDetailClosed;
		InboxDetails.OnInboxDetailClaimRewardsButtonClicked += OnDetailClosed;
	}

	void OnDisable()
	{
		InboxObjectScript.OnInboxDetailButtonClicked -= OnDetailButtonClicked;
		InboxDetails.OnInboxDetailCloseButtonClicked -= OnDetailClosed;
		InboxDetails.OnInboxDetailClaimRewardsButtonClicked -= OnDetailClosed;
	}

	void Start()
	{
		Service.Get<HUDService>().SetHUDTitle(Text.Get("BUTTON_INBOX"));
		if (m_backButton != null)
		{
			UIEventListener.Get(m_backButton).onClick += OnBackClicked;
		}
		m_itemTemplate.gameObject.SetActive(false);
		ShowList();
	}

	public void OnInboxBackButtonClicked()
	{
		if (m_details.gameObject.activeSelf)
		{
			ShowList();
		}
		else
		{
			Service.Get<PopupService>().CloseTopestPopup();
		}
	}

	private void OnBackClicked(GameObject button)
	{
		OnInboxBackButtonClicked();
	}

	private void ShowList()
	{
		m_details.gameObject.SetActive(false);
		m_listPage.SetActive(true);

		foreach (GameObject item in m_items)
		{
			Destroy(item);
		}
		m_items.Clear();

		float y = 0f;
		foreach (InboxObject mail in Service.Get<InboxService>().GetAllInboxObject())
		{
			GameObject item = NGUITools.AddChild(m_listContainer, m_itemTemplate.gameObject);
			item.SetActive(true);
			item.transform.localPosition = new Vector3(0f, y, 0f);
			InboxObjectScript script = item.GetComponent<InboxObjectScript>();
			script.m_inboxObject = mail;
			script.Refresh();
			m_items.Add(item);
			y -= m_itemHeight;
		}
		Service.Get<HUDService>().UpdateUnreadInboxCount();
	}

	/// <summary>
	/// param[0] tells broadcast mail from player mail, param[1] is the message ID.
	/// </summary>
	private void OnDetailButtonClicked(params object[] param)
	{
		InboxObject mail = Service.Get<InboxService>().GetInboxObject((bool)param[0], Convert.ToInt32(param[1]));
		if (mail == null)
		{
			return;
		}
		m_details.m_inboxObject = mail;
		m_listPage.SetActive(false);
		m_details.gameObject.SetActive(true);
		m_details.Refresh();
	}

	private void OnDetailClosed(params object[] param)
	{
		ShowList();
	}
}
