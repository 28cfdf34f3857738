/*
 * Shows one language option either as a clickable button or as a plain toggle, never both at once,
 * because SetEnable always makes exactly one of the two objects active. InitWithLanguage stores
 * the language, gives both labels the same localised name and sets which object shows. A click on
 * the button raises the static m_OnButtonClickCallback, and listeners must cast the boxed int back
 * to TextLanguage.
 */
using UnityEngine;
using UnityExtensions;

public class OptionToggleButton : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// The TextLanguage as an int. This is what the click event sends.
    /// </summary>
    public int m_value;

    [SerializeField]
    private GameObject m_button;

    [SerializeField]
    private GameObject m_toggle;

    [SerializeField]
    private UILabel m_buttonLabel;

    [SerializeField]
    private UILabel m_toggleLabel;
    #endregion

    #region CallBacks
    public static GalnovoAction m_OnButtonClickCallback;
    #endregion

    #region MonoBehaviour Functions and Event Handlers
    private void Start()
    {
        // The handler is hooked in Start, so clicks arrive only after Start has run;
        // InitWithLanguage may be called earlier.
        UIEventListener.Get(m_button).onClick += OnButtonClick;
    }
    #endregion

    #region API Handlers

    public void InitWithLanguage(TextLanguage language, bool isEnabled)
    {
        m_value = (int)language;
        // For example, language value 2 reads the key GAME_LANGUAGE_0002.
        string text = Text.Get("GAME_LANGUAGE_" + m_value.ToString("d4"));

        m_buttonLabel.text = text;
        m_toggleLabel.text = text;

        SetEnable(isEnabled);
    }

    /// <summary>
    /// A true value makes the option clickable; a false value shows the toggle in its place, which
    /// has no click handler in this class.
    /// </summary>
    public void SetEnable(bool isEnabled)
    {
        if (isEnabled)
        {
            m_button.SetActive(true);
            m_toggle.SetActive(false);
        }
        else
        {
            m_button.SetActive(false);
            m_toggle.SetActive(true);
        }
    }
    #endregion

    #region CallBacks

    private void OnButtonClick(GameObject param)
    {
        m_OnButtonClickCallback.InvokeEvent(new object[] { m_value });
    }
    #endregion
}
