// The glossary page: a button for each GlossaryCategory; a category, or a single entry, is shown in
// GlossaryDetail.
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

public class GlossaryPopupHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_main;
	[SerializeField] private GlossaryDetail m_details;
	[SerializeField] private GameObject m_backButton;
	// One button for each GlossaryCategory, in the enum's order.
	[SerializeField] private GlossaryCategoryButton[] m_categoryButtons;

	private void OnEnable()
	{
		GlossaryCategoryButton.OnGlossaryCategoryButtonClicked += OnCategoryClicked;
		GlossaryListButton.OnGlossaryButtonClicked += OnGlossaryClicked;
	}

	private void OnDisable()
	{
		GlossaryCategoryButton.OnGlossaryCategoryButtonClicked -= OnCategoryClicked;
		GlossaryListButton.OnGlossaryButtonClicked -= OnGlossaryClicked;
	}

	private void Start()
	{
		UIEventListener.Get(m_backButton).onClick += OnBackButtonClicked;
		int i = 0;
		foreach (GlossaryCategory category in Enum.GetValues(typeof(GlossaryCategory)))
		{
			m_categoryButtons[i++].Init(category);
		}
		m_main.SetActive(true);
		m_details.gameObject.SetActive(false);
	}

	// A category's entries are the Glossary values whose hundreds are the category.
	private void OnCategoryClicked(object[] param)
	{
		GlossaryCategory category = (GlossaryCategory)param[0];
		List<Glossary> entries = new List<Glossary>();
		foreach (Glossary glossary in Enum.GetValues(typeof(Glossary)))
		{
			if ((int)glossary / 100 == (int)category)
			{
				entries.Add(glossary);
			}
		}
		ShowDetails(category, entries);
	}

	// An entry is shown alone, under its category.
	private void OnGlossaryClicked(object[] param)
	{
		Glossary glossary = (Glossary)param[0];
		ShowDetails((GlossaryCategory)((int)glossary / 100), new List<Glossary> { glossary });
	}

	private void ShowDetails(GlossaryCategory category, List<Glossary> entries)
	{
		m_main.SetActive(false);
		m_details.gameObject.SetActive(true);
		m_details.Init(category, entries);
	}

	// From an entry list back to the categories, from the categories back to the info page.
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
