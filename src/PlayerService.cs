/*
 * Keeps the player's sound volumes and the hint and legend switches in memory, mirrored to
 * PlayerPrefs, and applies the saved language at start. Awake reads every value with its default,
 * and the setters write values back to PlayerPrefs. The private change handlers update a property
 * before notifying the sound service or the hints delegate.
 */
using UnityEngine;
using EvbeDor;

/// <summary>
/// Service that handles all user data and preference data
/// </summary>
public class PlayerService : CSingleton
{
    #region members
    private float m_musicVolume;

    private float m_effectsVolume;

    private bool m_haveHints;

    private bool m_showLegend;
    public delegate void OnHintsChangeDelegate(bool value);

    /// <summary>
    /// Called by OnHaveHintsChange with the new value when it is set; null when nothing has
    /// subscribed.
    /// </summary>
    public OnHintsChangeDelegate onHintschangeDelegate;

    #endregion

    #region properties
    public float MusicVolume
    {
        get { return m_musicVolume; }
        set
        {
            m_musicVolume = value;
            PlayerPrefs.SetFloat("MusicVolume", m_musicVolume);
            PlayerPrefs.Save();
        }
    }

    public float EffectsVolume
    {
        get { return m_effectsVolume; }
        set
        {
            m_effectsVolume = value;
            PlayerPrefs.SetFloat("EffectsVolume", m_effectsVolume);
            PlayerPrefs.Save();
        }
    }

    public bool HaveHints
    {
        get { return m_haveHints; }
        set
        {
            m_haveHints = value;
            // Unlike the other setters this doesn't call PlayerPrefs.Save, so the value reaches
            // disk at the next Save or when Unity saves on quit.
            PlayerPrefs.SetInt("HaveHints", m_haveHints ? 1 : 0);
        }
    }

    public bool ShowLegend
    {
        get { return m_showLegend; }
        set
        {
            m_showLegend = value;
            PlayerPrefs.SetInt("ShowLegend", m_showLegend ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    #endregion


    #region events
    void Awake()
    {
        // Defaults apply on first run: music 0.3, effects 0.5, and hints and legend on. Any stored
        // int other than 0 means true.
        m_musicVolume = PlayerPrefs.GetFloat("MusicVolume",0.3f);
        m_effectsVolume = PlayerPrefs.GetFloat("EffectsVolume",0.5f);
        m_haveHints = PlayerPrefs.GetInt("HaveHints",1) == 0 ? false : true;
        m_showLegend = PlayerPrefs.GetInt("ShowLegend", 1) == 0 ? false : true;

        // The stored int is cast to TextLanguage; with nothing saved, the value 0 is used.
        Text.ChangeLanguage((TextLanguage)PlayerPrefs.GetInt("Language", 0));
    }

    void Update()
    {
    }
    #endregion

    #region public function

    private void OnMusicVolumeChange(float musicValue)
    {
        // Goes through the property so the value is written to PlayerPrefs before the sound
        // service is notified.
        MusicVolume = musicValue;
        Service.Get<SoundService>().OnMusicVolumeChanged();
    }

    private void OnEffectsVolumeChange(float effectsValue)
    {
        EffectsVolume = effectsValue;
        Service.Get<SoundService>().OnSFXVolumeChanged();
    }

    private void OnHaveHintsChange(bool isChecked)
    {
        // Stored through the property first, so subscribers to the delegate see the saved value.
        HaveHints = isChecked;
        if (onHintschangeDelegate != null)
        {
            onHintschangeDelegate(isChecked);
        }
    }

    private void OnShowLegendChange(bool isChecked)
    {
        ShowLegend = isChecked;
    }
    #endregion
}
