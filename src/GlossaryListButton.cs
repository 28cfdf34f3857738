/*
 * Builds a button for one glossary entry, labelled from the entry's title key. A click raises the
 * static OnGlossaryButtonClicked event with the entry as its only argument.
 */
using UnityEngine;
using UnityExtensions;

public class GlossaryListButton : MonoBehaviour
{
    #region Fields
    public Glossary m_glossary;

    [SerializeField]
    private UILabel m_buttonLabel;
    #endregion

    #region CallBacks
    public static GalnovoAction OnGlossaryButtonClicked;
    #endregion

    #region MonoBehaviour Functions and Event Handlers

    private void Start()
    {

    }
    #endregion

    #region API Handlers
    public void Init (Glossary glossary)
    {
        m_glossary = glossary;
        m_buttonLabel.text = Text.Get("GLOSSARY_TITLE_" + ((int)m_glossary).ToString("d4"));
    }

    /// <summary>
    /// No handler is added in this class; NGUI sends an OnClick message to the clicked object,
    /// which reaches this private method by name.
    /// </summary>
    private void OnClick()
    {
        OnGlossaryButtonClicked.InvokeEvent(new object[] { m_glossary });
    }
    #endregion
}
