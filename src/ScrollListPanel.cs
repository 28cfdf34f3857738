/*
 * Forwards press and drag input received on this object to the serialized DraggablePanel, so the
 * list scrolls.
 */
using UnityEngine;

public class ScrollListPanel : MonoBehaviour
{
    [SerializeField] private DraggablePanel m_draggablePanel;

    private void OnPress(bool pressed)
    {
        D.Warn("Panel Pressed");
        m_draggablePanel.Press(pressed);
    }

    private void OnDrag(Vector2 delta)
    {
        m_draggablePanel.Drag(delta);
    }
}
