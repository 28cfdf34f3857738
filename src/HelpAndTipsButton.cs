/*
 * Builds a button for one help category. Init stores the category and fills both labels, and a
 * click on m_button raises onButtonClickCallback with that category. The click handler is added in
 * Start, so it is attached once for each object, however many times Init runs.
 */
using UnityEngine;
using UnityExtensions;

public class HelpAndTipsButton : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private HelpAndTipsCategory m_category;

    [SerializeField]
    private UILabel m_label;

    [SerializeField]
    private GameObject m_button;

    [SerializeField]
    private UILabel m_buttonLabel;
    #endregion

    #region CallBacks
    public static GalnovoAction onButtonClickCallback;
    #endregion

    #region MonoBehaviour Functions and Event Handlers

    private void Start ()
    {
        UIEventListener.Get(m_button).onClick += OnButtonClick;
    }
    #endregion

    #region API Handlers
    public void Init (HelpAndTipsCategory cat)
    {
        m_category = cat;
        int categoryNum = (int)m_category;
        m_buttonLabel.text = Text.Get("BUTTON_DETAIL");

        // The category title goes through GameUtility.TruncateString with a limit of 19 before it
        // is shown.
        m_label.text = GameUtility.TruncateString(Text.Get("HELP_CATEGORY_TITLE_" + categoryNum.ToString("d4")), 19);
    }

    

    private void OnButtonClick(GameObject param)
    {
        // The stored category is sent boxed, so listeners must cast the first entry back to
        // HelpAndTipsCategory.
        onButtonClickCallback.InvokeEvent(new object[] { m_category });
    }
    #endregion
}
