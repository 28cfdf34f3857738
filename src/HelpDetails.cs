/*
 * Shows the tips of one help category in a draggable panel. Init sets the title, clears the tips
 * left from an earlier category and resets the panel, then starts a coroutine. The coroutine adds
 * one HelpContent per tip number and stacks the tips downward by each one's reported height plus
 * 20. It resets the panel again at the end of the frame, once the new children are in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelpDetails : MonoBehaviour
{
    #region Fields
    [SerializeField]
    GameObject m_panel;

    [SerializeField]
    UILabel m_titleLabel;

    HelpAndTipsCategory m_category;
    #endregion

    #region API Handlers
    public void Init(HelpAndTipsCategory category)
    {
        m_titleLabel.text = Text.Get("HELP_CATEGORY_TITLE_" + ((int)category).ToString("d4"));

        // The first reset happens only when old tips were present, so an empty panel is left where
        // it is until the coroutine's reset.
        if (m_panel.transform.childCount > 0)
        {
            foreach (Transform child in m_panel.transform)
            {
                Destroy(child.gameObject);
            }
            m_panel.GetComponent<UIDraggablePanel>().ResetPosition();
        }

        m_category = category;
        // m_category is set first because the coroutine reads the field rather than taking a
        // parameter; starting it by name lets StopCoroutine("PopulateGrid") halt it.
        StartCoroutine("PopulateGrid");
    }

    private IEnumerator PopulateGrid()
    {
        List<int> helpTipList = GetHelpTipList(m_category);

        float currentY = 0f;
        foreach (int tipNumber in helpTipList)
        {
            GameObject helpContentPrefab = NGUITools.AddChild(m_panel, Resources.Load("Info/HelpContent") as GameObject);
            helpContentPrefab.GetComponent<HelpContent>().Init(m_category, tipNumber);
            helpContentPrefab.transform.localPosition = new Vector3((float)0, currentY, 0);
            // Tips 100 and 80 high sit at y 0 and -120, and the next one would go at -220.
            currentY -= (helpContentPrefab.GetComponent<HelpContent>().m_height + 20f);
        }

        // The second reset waits until the end of the frame, so the panel measures the tips it
        // just added.
        yield return new WaitForEndOfFrame();
        m_panel.GetComponent<UIDraggablePanel>().ResetPosition();

        yield return null;
    }
    #endregion

    #region Misc

    /// <summary>
    /// Builds the tip numbers 1 to the category's fixed count; Social gives 1, 2, 3 and 4. A
    /// category not matched here gets a count of zero and an empty list, so no tips are shown.
    /// </summary>
    private List<int> GetHelpTipList(HelpAndTipsCategory category)
    {
        int tipsCount = 0;

        if (category == HelpAndTipsCategory.BattleRules)
        {
            tipsCount = 17;
        }
        else if (category == HelpAndTipsCategory.TeamManagement)
        {
            tipsCount = 5;
        }
        else if (category == HelpAndTipsCategory.BuildAndConstruct)
        {
            tipsCount = 1;
        }
        else if (category == HelpAndTipsCategory.Social)
        {
            tipsCount = 4;
        }
        else if (category == HelpAndTipsCategory.CustomerSupport)
        {
            tipsCount = 1;
        }
        else if (category == HelpAndTipsCategory.MoreTips)
        {
            tipsCount = 2;
        }

        List<int> tipList = new List<int>();

        for (int i = 1; i <= tipsCount; i++)
        {
            tipList.Add(i);
        }
        return tipList;
    }
    #endregion
}
