// The options page: the music and effects volumes, hints and the battle legend, which PlayerService
// keeps (the sliders and switches message it), and an entry for each language of the game.
using System;
using UnityEngine;
using EvbeDor;

public class OptionsPopupHandler : MonoBehaviour
{
	[SerializeField] private UISlider m_musicSlider;
	[SerializeField] private UISlider m_effectsSlider;
	[SerializeField] private UICheckbox m_hintsCheckbox;
	[SerializeField] private UICheckbox m_legendCheckbox;
	// One entry for each TextLanguage, in the enum's order.
	[SerializeField] private OptionToggleButton[] m_languageButtons;
	[SerializeField] private GameObject m_backButton;

	private void OnEnable()
	{
		OptionToggleButton.m_OnButtonClickCallback += OnLanguageClicked;
	}

	private void OnDisable()
	{
		OptionToggleButton.m_OnButtonClickCallback -= OnLanguageClicked;
	}

	private void Start()
	{
		UIEventListener.Get(m_backButton).onClick += OnBackButtonClicked;

		PlayerService player = Service.Get<PlayerService>();
		m_musicSlider.sliderValue = player.MusicVolume;
		m_effectsSlider.sliderValue = player.EffectsVolume;
		m_hintsCheckbox.isChecked = player.HaveHints;
		m_legendCheckbox.isChecked = player.ShowLegend;
		// Joined after the values are shown, so only the player's changes reach PlayerService.
		m_musicSlider.eventReceiver = player.gameObject;
		m_musicSlider.functionName = "OnMusicVolumeChange";
		m_effectsSlider.eventReceiver = player.gameObject;
		m_effectsSlider.functionName = "OnEffectsVolumeChange";
		m_hintsCheckbox.eventReceiver = player.gameObject;
		m_hintsCheckbox.functionName = "OnHaveHintsChange";
		m_legendCheckbox.eventReceiver = player.gameObject;
		m_legendCheckbox.functionName = "OnShowLegendChange";

		// The language in use shows as the static toggle, the others as buttons.
		int i = 0;
		foreach (TextLanguage language in Enum.GetValues(typeof(TextLanguage)))
		{
			m_languageButtons[i++].InitWithLanguage(language, language != Text.Language);
		}
	}

	// Kept for PlayerService.Awake to read at the next launch, applied to the text, and the game
	// restarts so that every screen is made again in the new language.
	private void OnLanguageClicked(object[] param)
	{
		TextLanguage language = (TextLanguage)(int)param[0];
		PlayerPrefs.SetInt("Language", (int)language);
		PlayerPrefs.Save();
		Text.ChangeLanguage(language);
		Service.Get<SceneService>().Restart(Text.LanguageISOFormat);
	}

	private void OnBackButtonClicked(GameObject button)
	{
		Service.Get<PopupService>().CloseTopestPopup(false);
		Service.Get<PopupService>().ShowInfo();
	}
}
