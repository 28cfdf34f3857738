// The info tab's page: buttons to help and tips, the glossary, options, the codex, the player's
// profile, the story log and the about page, each opened over this page.
using UnityEngine;
using EvbeDor;

public class InfoPopupHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_helpButton;
	[SerializeField] private GameObject m_glossaryButton;
	[SerializeField] private GameObject m_optionsButton;
	[SerializeField] private GameObject m_codexButton;
	[SerializeField] private GameObject m_profileButton;
	[SerializeField] private GameObject m_storyButton;
	[SerializeField] private GameObject m_aboutButton;

	/// <summary>
	/// Sets the HUD title, then hooks each button to its handler; any button left unassigned in the
	/// inspector is skipped by Listen, so the page works with only some of them wired.
	/// </summary>
	void Start()
	{
		Service.Get<HUDService>().SetHUDTitle(Text.Get("HUD_INFO"));
		Listen(m_helpButton, OnHelpClicked);
		Listen(m_glossaryButton, OnGlossaryClicked);
		Listen(m_optionsButton, OnOptionsClicked);
		Listen(m_codexButton, OnCodexClicked);
		Listen(m_profileButton, OnProfileClicked);
		Listen(m_storyButton, OnStoryClicked);
		Listen(m_aboutButton, OnAboutClicked);
	}

	/// <summary>
	/// Adds onClick to the button's NGUI event listener, added to any handlers already there rather
	/// than replacing them; a null button is left without a handler.
	/// </summary>
	private static void Listen(GameObject button, UIEventListener.VoidDelegate onClick)
	{
		if (button != null)
		{
			UIEventListener.Get(button).onClick += onClick;
		}
	}

	/// <summary>
	/// Each handler ignores the clicked button and only asks PopupService to open its own popup.
	/// </summary>
	private void OnHelpClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowHelpAndTipsPopup();
	}

	private void OnGlossaryClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowGlossary();
	}

	private void OnOptionsClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowOptions();
	}

	private void OnCodexClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowCodexPopup();
	}

	private void OnProfileClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowUserProfilePopup();
	}

	private void OnStoryClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowStoryInfoPopup();
	}

	private void OnAboutClicked(GameObject button)
	{
		Service.Get<PopupService>().ShowAboutPopup();
	}
}
