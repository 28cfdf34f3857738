/*
 * Shows one glossary entry: its enum value, padded to four digits, picks the matching title and
 * description texts, and the description gets a leading dash. For example, entry 12 reads
 * GLOSSARY_TITLE_0012 and GLOSSARY_DESCRIPTION_0012.
 */
using UnityEngine;

public class GlossaryItem : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private UILabel m_descriptionLabel;

    [SerializeField]
    private BoxCollider m_collider;
    #endregion

    #region CallBacks

    #endregion

    #region MonoBehaviour Functions and Event Handlers

    private void Start()
    {

    }
    #endregion

    #region API Handlers
    public void Init(Glossary glossary)
    {
        int glossaryNum = (int)glossary;

        m_titleLabel.text = Text.Get("GLOSSARY_TITLE_" + glossaryNum.ToString("d4"));
        m_descriptionLabel.text = "- " + Text.Get("GLOSSARY_DESCRIPTION_" + glossaryNum.ToString("d4"));
    }

    #endregion
}
