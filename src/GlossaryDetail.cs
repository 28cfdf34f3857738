/*
 * Fills a scroll panel with one GlossaryItem per entry of the given list, stacking them downward
 * from y 0. Each step moves down by the item's measured height plus a 10-unit gap. The title
 * always comes from one fixed key, whatever the category.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityExtensions;

public class GlossaryDetail : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private GameObject m_containerObject;

    [SerializeField]
    private GameObject m_scrollPanel;
    #endregion

    #region CallBacks

    #endregion

    #region MonoBehaviour Functions and Event Handlers

    private void Start()
    {

    }
    #endregion

    #region API Handlers
    public void Init(GlossaryCategory category, List<Glossary> glossaryList)
    {
        int categoryNum = (int)category;
        m_titleLabel.text = Text.Get("HUD_GLOSSARY");

        float currentY = 0f;

        // Items of the list shown before are cleared first, as HelpDetails does.
        foreach (Transform child in m_scrollPanel.transform)
        {
            // Destroy is deferred until after the current update, so the old children still exist
            // while the new items are added.
            Destroy(child.gameObject);
        }

        foreach (Glossary glossary in glossaryList)
        {
            // The prefab is loaded from Resources on every pass and then added under the panel as
            // a child.
            GameObject glossaryItemPrefab = NGUITools.AddChild(m_scrollPanel, Resources.Load("Info/GlossaryItem") as GameObject);
            glossaryItemPrefab.GetComponent<GlossaryItem>().Init(glossary);
            glossaryItemPrefab.transform.localPosition = new Vector3(0f, currentY, -1f);
            // The height is measured after Init, so it includes the filled-in text; an item 50
            // high places the next one at y -60.
            currentY -= NGUIMath.CalculateRelativeWidgetBounds(glossaryItemPrefab.transform).size.y + 10f;
        }
    }
    #endregion
}
