// The help and tips page: a button for each HelpAndTipsCategory, and the tips of the chosen one in
// HelpDetails.
using System;
using UnityEngine;
using EvbeDor;

public class HelpAndTipsPopupHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_main;
	[SerializeField] private HelpDetails m_details;
	[SerializeField] private GameObject m_backButton;
	// One button for each HelpAndTipsCategory, in the enum's order.
	[SerializeField] private HelpAndTipsButton[] m_categoryButtons;

	private void OnEnable()
	{
		HelpAndTipsButton.onButtonClickCallback += OnCategoryClicked;
	}

	private void OnDisable()
	{
		HelpAndTipsButton.onButtonClickCallback -= OnCategoryClicked;
	}

	private void Start()
	{
		UIEventListener.Get(m_backButton).onClick += OnBackButtonClicked;
		int i = 0;
		foreach (HelpAndTipsCategory category in Enum.GetValues(typeof(HelpAndTipsCategory)))
		{
			m_categoryButtons[i++].Init(category);
		}
		m_main.SetActive(true);
		m_details.gameObject.SetActive(false);
	}

	private void OnCategoryClicked(object[] param)
	{
		m_main.SetActive(false);
		// Shown first: HelpDetails fills itself in a coroutine.
		m_details.gameObject.SetActive(true);
		m_details.Init((HelpAndTipsCategory)param[0]);
	}

	// From the tips back to the categories, from the categories back to the info page.
	private void OnBackButtonClicked(GameObject button)
	{
		if (m_details.gameObject.activeSelf)
		{
			m_main.SetActive(true);
			m_details.gameObject.SetActive(false);
			return;
		}
		Service.Get<PopupService>().CloseTopestPopup(false);
		Service.Get<PopupService>().ShowInfo();
	}
}
