/*
 * Shows one cell of a recycled unit list. The parent's DynamicListHandler holds the units, and
 * UpdateItem binds whichever MUnit sits at the given index, hiding the cell's picture and label
 * when the index runs past the list. The picture depends on what the player knows of the unit:
 * undiscovered units get a locked placeholder, seen units get a grey-tinted thumbnail and
 * possessed units get a white one. InitItem passes the row and column kept by the base class to an
 * optional CodexUnitDragContent, and UpdateItem keeps it in step on every rebind.
 */
using UnityEngine;
using System;
using UnityExtensions;

public class CodexUnitScrollListItem : DynamicListItem<MUnit>
{
    #region Fields
    [SerializeField]
    private int m_distbtwobj = 40; //distance between object

    [SerializeField]
    private Vector3 m_worldPos;

    [SerializeField]
    private Transform m_target;

    [SerializeField]
    private UILabel m_label;

    [SerializeField]
    private UITexture m_texture;

    [SerializeField]
    private BoxCollider m_box;

    private DynamicListHandler<MUnit> m_handler;

    private CodexUnitDragContent m_draginput;

    public MUnit m_MUnit;

    [SerializeField]
    private UnitKnowledgeType m_knowledgeType;
    #endregion

    #region CallBacks

    /// <summary>
    /// A static event raised with an object array; CodexUnitScrollDraggableMenu reads a float from
    /// the second entry.
    /// </summary>
    public static GalnovoAction OnUnitScrollMenuSelected;
    #endregion

    #region MonoBehaviour Functions and Event Handlers

    protected override void OnEnable()
    {
        base.OnEnable();
        m_box = GetComponent<BoxCollider>();
        // The handler is looked up on the parent, so the item must be a direct child of the list;
        // UpdateItem uses it without a null check.
        m_handler = transform.parent.GetComponent<DynamicListHandler<MUnit>>();
        if (m_handler == null)
        {
            D.Warn("No Handler", false);
        }
    }

    private void LoadTextureAndLabel()
    {
        // The ID is zero-padded to four digits, so ID 7 shows as "No. 0007".
        m_label.text = "No. " + m_MUnit.ID.ToString("D4");
        m_knowledgeType = GameUtility.GetGamePlayer().GetPlayerUnitKnowledge(m_MUnit.ID);
        // Only Undiscovered gets the locked image, and the tint is left as it was in that branch.
        if (m_knowledgeType == UnitKnowledgeType.Undiscovered)
        {
            Texture texLockedImg = Resources.Load("Textures/UnitThumbNails/avatar_undiscovered") as Texture;
            m_texture.SetTexture(texLockedImg);
        }
        else
        {
            Texture t = m_MUnit.GetIconThumbnailTexture();
            m_texture.SetTexture(t);
            
            if (m_knowledgeType == UnitKnowledgeType.Possess)
            {
                m_texture.color = Color.white;
            }
            else //Seen
            {
                m_texture.color = Color.grey;
            }
        }
    }

    private void EnableTextureAndLabel(bool value)
    {
        m_label.gameObject.SetActive(value);
        m_texture.gameObject.SetActive(value);
    }

    public override void SetData(params object[] data)
    {
        gameObject.SetActive(true);
        // With a null array, the previous unit and picture stay. With a null first entry, the
        // empty placeholder is shown and the label keeps its old text.
        if (data != null)
        {
            m_MUnit = (MUnit)data[0];
            if (m_MUnit == null)
            {
                Texture t = Resources.Load("Textures/UnitThumbNails/avatar_empty") as Texture;
                if (t == null)
                {
                    D.Warn("Add Button Not found", false);
                }
                else
                {
                    m_texture.SetTexture(t);
                }

                return;
            }
            else
            {
                LoadTextureAndLabel();
            }
        }
    }

    public override void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int maxCol, int itemSize,ListType listType, bool loop)
    {
        base.InitItem(startPos, index, totalCreatedItem, totalRealItem, maxCol, itemSize, listType, loop);
        // The drag component receives the row, column and counts held by the base class once
        // base.InitItem has run.
        m_draginput = GetComponent<CodexUnitDragContent>(); 
        if (m_draginput != null)
            m_draginput.InitDragContent(m_currentRow, m_currentCol, m_totalRealRowCol, m_totalCreatedRowCol, itemSize, listType, loop);
    }

    public override void UpdateItem(int index)
    {        
        // An index at or past the end, such as 10 in a list of 10 units, leaves the cell empty
        // rather than throwing.
        if (index >= m_handler.ObjectList.Count)
            m_MUnit = null;
        else
            m_MUnit = m_handler.ObjectList[index];

        Debug.Log(index.ToString() + " - " + (index >= m_handler.ObjectList.Count).ToString() + " - " + (m_MUnit == null ? string.Empty : m_MUnit.ToString()));

        if (m_draginput != null)
        {
            m_draginput.UpdateIndex(m_currentRow, m_currentCol);
            // The drag content is given the null unit as well, so it also sees empty cells.
            m_draginput.UnitData = m_MUnit;
        }
        
        if (m_MUnit == null)
        {
            EnableTextureAndLabel(false);
            Debug.Log("TURNING SHIT OFF");
            return;
        }
        
        // Both widgets are shown again before loading, since an earlier empty bind may have hidden
        // them.
        EnableTextureAndLabel(true);
        LoadTextureAndLabel();
        Debug.Log("TURNING SHIT ON");
    }

    public override void LateUpdate()
    {
        IsSelected();
    }

    private bool IsSelected()
    {
        return false;
    }



    #endregion

}
