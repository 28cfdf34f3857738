/*
 * A draggable panel for the unit and squad lists. Every frame it copies its bounds from a
 * DynamicListHandler<Unit> on the same object. Item-selection events move the stored constraint's
 * Y, and the list handlers' reset events return the panel to its serialized start position and
 * clip range.
 */
using UnityEngine;

public class UnitScrollDraggableMenu : DraggablePanel
{
	[SerializeField] private UIPanel m_panel;
	[SerializeField] private Vector4 m_initpanel;
	[SerializeField] private Vector3 m_constraint;
	[SerializeField] private Vector3 m_initPos;
	
	/// <summary>
	/// Fetched in Start; when the component is absent, Update leaves the bounds unchanged.
	/// </summary>
	private DynamicListHandler<Unit> m_udm;

	protected override void OnEnable()
	{
		UnitScrollListItem.OnUnitScrollMenuSelected += CalculateConstrain;
		SquadScrollListItem.OnUnitScrollMenuSelected += CalculateConstrain;

		UnitSellDynamicListHandler.RESET_POS += ResetPos;
		SquadDynamicListHandler.RESET_POS += ResetPos;
		SquadEditDynamicListHandler.RESET_POS += ResetPos;
		UnitDynamicListHandler.RESET_POS += ResetPos;
	}
	
	protected override void OnDisable()
	{
		UnitScrollListItem.OnUnitScrollMenuSelected -= CalculateConstrain;
		SquadScrollListItem.OnUnitScrollMenuSelected -= CalculateConstrain;
		
		UnitSellDynamicListHandler.RESET_POS -= ResetPos;
		SquadDynamicListHandler.RESET_POS -= ResetPos;
		SquadEditDynamicListHandler.RESET_POS -= ResetPos;
		UnitDynamicListHandler.RESET_POS -= ResetPos;
	}
	
	void Start()
	{
		m_udm = GetComponent<DynamicListHandler<Unit>>();
	}
	
	/// <summary>
	/// The bounds are copied every frame, so they follow the list handler's m_bound as the list
	/// grows or shrinks.
	/// </summary>
	private void Update()
	{
		if (m_udm != null)
        {
			bounds = m_udm.m_bound;
		}
	}
	
	/// <summary>
	/// Restores the X and Y of m_initPos to both the constraint and the local position. Z is fixed
	/// at -1, and the clip range goes back to m_initpanel.
	/// </summary>
	private void ResetPos(params object[] data)
	{
		m_constraint = new Vector3(m_initPos.x, m_initPos.y, -1f);	
		transform.localPosition = new Vector3(m_initPos.x, m_initPos.y, -1f);
		
		m_panel.clipRange = m_initpanel;
	}

	/// <summary>
	/// param[1] must be a boxed float; the new Y replaces only the constraint's Y, keeping X and
	/// setting Z to -1.
	/// </summary>
	private void CalculateConstrain(object[] param)
	{
		float value = (float)param[1];

		D.Log("Constraint Pos: " + m_constraint);
		m_constraint = new Vector3(m_constraint.x, value, -1f);
	}
}
