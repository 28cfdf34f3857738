/*
 * Makes a draggable panel whose drag bounds follow a DynamicListHandler of MUnit on the same
 * object, copied each frame once Start has found it. While enabled, it listens to the list items'
 * selection event and keeps the y value that event carries in m_constraint. ResetPos puts the
 * position, the constraint and the panel's clip range back to their inspector-set starting values.
 */
using UnityEngine;
using UnityExtensions;

public class CodexUnitScrollDraggableMenu : DraggablePanel
{
    #region Fields
    [SerializeField]
    private UIPanel m_panel;

    [SerializeField]
    private Vector4 m_initpanel;

    [SerializeField]
    private Vector3 m_constraint;

    [SerializeField]
    private Vector3 m_initPos;

    private DynamicListHandler<MUnit> m_udm;

    #endregion

    #region MonoBehaviour Functions and Event Handlers
    protected override void OnEnable()
    {
        // Adding here and removing in OnDisable means a disabled menu is dropped from the static
        // event and gets no calls.
        CodexUnitScrollListItem.OnUnitScrollMenuSelected += CalculateConstrain;

    }

    protected override void OnDisable()
    {
        CodexUnitScrollListItem.OnUnitScrollMenuSelected -= CalculateConstrain;
    }

    private void Start() 
    {
        m_udm = GetComponent<DynamicListHandler<MUnit>>();
    }
    private void Update()
    {
        if (m_udm != null)
        {
            // The bounds keep their old value until Start finds the handler, and they are never
            // overwritten if this object has none.
            this.bounds = m_udm.m_bound;
        }
    }
    #endregion

    #region API Handlers
    private void ResetPos(params object[] data)
    {
        m_constraint = new Vector3(m_initPos.x, m_initPos.y, -1.0f);
        // The constraint and the position both take the stored x and y, with z fixed at -1.
        this.transform.localPosition = new Vector3(m_initPos.x, m_initPos.y, -1.0f);
        m_panel.clipRange = m_initpanel;

    }
    private void CalculateConstrain(object[] param)
    {
        // The second entry of the event array must be a boxed float, or the cast throws; the x of
        // m_constraint is kept as it was.
        float yPos = (float)param[1];
        D.Log("Constraint Pos: " + m_constraint, false);
        m_constraint = new Vector3(m_constraint.x, yPos, -1);
    }
    #endregion
}
