/*
 * Makes sale list items pass presses and drags straight to the enclosing DraggablePanel, so the
 * list scrolls from any item. The label is hidden, and the panel is looked up in the parents when
 * it is not set.
 */
using UnityEngine;

public class UnitSellDragContent : DragContent
{
    [SerializeField]
    private UnitScrollListItem m_usl;
    public static GalnovoAction OnUnitSellSelected;
    public static GalnovoAction OnUnitSelllUnSelected;

    public Unit UnitData
    {
        get
        {
            return m_usl.UnitData;
        }
    }

    private void Start()
    {
        if (m_label != null)
        {
            m_label.gameObject.SetActive(false);
        }

        if (m_draggablePanel == null)
        {
            m_draggablePanel = NGUITools.FindInParents<DraggablePanel>(gameObject);
            D.Log("m_draggablePanel: " + m_draggablePanel);
        }
    }

    public override void OnPress(bool pressed)
    {
        m_draggablePanel.Press(pressed);
    }

    public void OnClick()
    {
    }

    public override void OnDrag(Vector2 delta)
    {
        m_draggablePanel.Drag(delta);
    }
}
