/*
 * Draggable panel for the gacha unit carousel that springs to an x set from outside rather than to
 * content bounds. Enabling resets the position and constraint to m_initPos and the clip range to
 * m_initpanel. Callers set a target x with CalculateConstrain, then call RestrictWithinBounds,
 * which moves the panel to that stored constraint.
 */
using UnityEngine;

public class GachaUnitScrollDraggableMenu : DraggablePanel
{
    [SerializeField]
    private UIPanel m_panel;

    [SerializeField]
    private Vector4 m_initpanel;

    [SerializeField]
    private Vector3 m_constraint;

    [SerializeField]
    private Vector3 m_initPos;

    /// <summary>
    /// Both the constraint and the position start from m_initPos, with z forced to -1, so a
    /// re-enabled carousel starts from the same place.
    /// </summary>
    protected override void OnEnable()
    {
        this.m_constraint = new Vector3(this.m_initPos.x, this.m_initPos.y, -1f);
        base.transform.localPosition = new Vector3(this.m_initPos.x, this.m_initPos.y, -1f);
        this.m_panel.clipRange = this.m_initpanel;
        D.Warn("ClipRange: " + this.m_panel.clipRange, false);
    }

    protected override void OnDisable()
    {
    }

    /// <summary>
    /// Returns false only when the constraint's length is nonzero but at most 0.001. A springing
    /// move is used unless instant is true or the drag effect is not MomentumAndSpring; otherwise
    /// the panel jumps straight there and its momentum and scroll are cleared.
    /// </summary>
    public override bool RestrictWithinBounds(bool instant)
    {
        Vector3 constraint = this.m_constraint;
        if (constraint.magnitude > 0.001f || constraint.magnitude == 0f)
        {
            if (!instant && this.dragEffect == DraggablePanel.DragEffect.MomentumAndSpring)
            {
                SpringPanel.Begin(this.m_Panel.gameObject, constraint, 13f);
            }
            else
            {
                base.MoveRelative(constraint - this.m_Panel.transform.localPosition);
                this.m_Momentum = Vector3.zero;
                this.m_Scroll = 0f;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only x changes; y is kept from the current constraint and z is reset to -1.
    /// </summary>
    public void CalculateConstrain(int newX)
    {
        this.m_constraint = new Vector3((float)newX, this.m_constraint.y, -1f);
    }
}
