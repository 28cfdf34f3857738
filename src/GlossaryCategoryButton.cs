/*
 * Builds a button for one glossary category. Init stores the category, fills both labels from text
 * keys and hooks the click, and a click raises the static OnGlossaryCategoryButtonClicked event
 * with the category as its only argument.
 */
using UnityEngine;
using UnityExtensions;

public class GlossaryCategoryButton : MonoBehaviour
{
    #region Fields
    public GlossaryCategory m_category;

    [SerializeField]
    private UILabel m_buttonLabel;

    [SerializeField]
    private UILabel m_label;

    [SerializeField]
    private GameObject m_button;
    #endregion

    #region CallBacks

    public static GalnovoAction OnGlossaryCategoryButtonClicked;
    #endregion

    #region MonoBehaviour Functions and Event Handlers

    private void Start()
    {

    }
    #endregion

    #region API Handlers
    public void Init (GlossaryCategory category)
    {
        // Init should run once per button, since each call adds one more click handler.
        UIEventListener.Get(m_button).onClick += OnButtonClick;

        m_category = category;
        int categoryNum = (int)category;
        // The category's enum value forms a four-digit key; for example, 3 gives
        // GLOSSARY_CATEGORY_0003.
        m_label.text = Text.Get("GLOSSARY_CATEGORY_" + categoryNum.ToString("d4"));
        m_buttonLabel.text = Text.Get("BUTTON_DETAIL");
    }

    private void OnButtonClick(GameObject param)
    {
        OnGlossaryCategoryButtonClicked.InvokeEvent(new object[] { m_category });
    }

    #endregion
}
