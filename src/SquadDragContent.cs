/*
 * Keeps a non-looping vertical squad list from being dragged past its ends. In Start, each item
 * stores its panel clip range and its parent's start position, and it learns its row from
 * InitDragContent or UpdateIndex. When a drag begins on the first or last row, it sets the
 * draggable panel's m_ShouldMove flag from its current position. It also mirrors the unit of its
 * SquadScrollListItem, reloading it whenever SquadDynamicListHandler raises UPDATE_UNIT.
 */
using UnityEngine;

/// <summary>
/// This class extends from DragContent and is used specifically in the Squad Display. It basically edits
/// loop values, clip range parameters and a few other things to keep it inside the squad frame.
/// </summary>
public class SquadDragContent : DragContent
{
    /// <summary>
    /// Copy of the parent UIPanel clip range; y is the centre height and w the visible height used
    /// for the row limits.
    /// </summary>
    private Vector4 m_clipRange;
    private int m_currentRow;
    private int m_currentCol;
    private int m_size;
    private int m_displayRowCol;
    private int m_totalCreatedRowCol;
    private ListType m_listtype;
    private bool m_loop;
    private Vector3 m_parentStartPos;
    public Unit UnitData
    {
        get
        {
            return (Unit)this.m_objectData;
        }
        set
        {
            this.m_objectData = value;
        }
    }

    public void OnEnable()
    {
        m_draggablePanel = NGUITools.FindInParents<DraggablePanel>(base.gameObject);
        SquadDynamicListHandler.UPDATE_UNIT += this.UpdateObjectData;
        if (m_draggablePanel)
        {
            m_draggablePanel.onDragStarted += OnDragStarted;
        }
    }

    public void OnDisable()
    {
        SquadDynamicListHandler.UPDATE_UNIT -= this.UpdateObjectData;
        m_draggablePanel.onDragStarted -= OnDragStarted;
    }

    private void Start()
    {
        UIPanel panel = base.transform.parent.GetComponent<UIPanel>();
        if (panel)
        {
            m_clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, panel.clipRange.z, panel.clipRange.w);
        }
        SquadScrollListItem squadcomp = base.GetComponent<SquadScrollListItem>();
        if (squadcomp != null)
        {
            this.m_objectData = squadcomp.UnitData;
        }
        // Taken once, so the limits are measured against where the list started rather than where
        // it has scrolled to.
        m_parentStartPos = base.transform.parent.localPosition;
    }

    public void InitDragContent(int currentRow, int currentCol, int displayRowCol, int totalCreatedRowCol, int size, ListType type, bool loop)
    {
        this.m_currentRow = currentRow;
        this.m_currentCol = currentCol;
        this.m_displayRowCol = displayRowCol;
        this.m_totalCreatedRowCol = totalCreatedRowCol;
        m_listtype = type;
        m_loop = loop;
        m_size = size;

    }

    public void UpdateIndex(int currentRow, int currentCol)
    {
        this.m_currentCol = currentCol;
        this.m_currentRow = currentRow;
    }

    public void UpdateObjectData(params object[] data)
    {
        SquadScrollListItem squadcomp = base.GetComponent<SquadScrollListItem>();
        if (squadcomp != null)
        {
            this.m_objectData = squadcomp.UnitData;
        }
    }

    private void OnDragStarted()
    {
        // Other list types and looping lists leave m_ShouldMove as it is.
        if (!m_loop && m_listtype == ListType.Vertical)
        {
            if (UICamera.currentTouch.delta.y < 0 && m_currentRow == 0)
            {
                // Top row dragged downwards: the limit is half the clip height above the clip
                // centre, less half an item. Example: clip y 0, start y 0, height 400 and size 100
                // give 0 + 0 + 200 - 50 = 150; below 150 the panel stops moving. m_size / 2 is
                // integer division, so a size of 101 counts as 50.
                float lowerlimit = m_clipRange.y + m_parentStartPos.y + (m_clipRange.w / 2) - (m_size / 2);
                float currentpos = base.transform.parent.localPosition.y + base.transform.localPosition.y;
                if (currentpos < lowerlimit)
                {
                    m_draggablePanel.m_ShouldMove = false;
                }
                else
                {
                    m_draggablePanel.m_ShouldMove = true;
                }
            }
            else if (UICamera.currentTouch.delta.y > 0 && m_currentRow == m_totalCreatedRowCol - 1)
            {
                // Last row dragged upwards uses the mirror limit, 0 + 0 - 200 + 50 = -150 with the
                // same numbers; above it the panel stops.
                float higherlimit = m_clipRange.y + m_parentStartPos.y - (m_clipRange.w / 2) + (m_size / 2);
                float currentpos = base.transform.parent.localPosition.y + base.transform.localPosition.y;

                if (currentpos > higherlimit)
                {
                    m_draggablePanel.m_ShouldMove = false;
                }
                else
                {
                    m_draggablePanel.m_ShouldMove = true;
                }
            }
        }
    }
}
