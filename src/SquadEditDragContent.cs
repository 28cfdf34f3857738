/*
 * Tap and drag input for one squad-edit list cell. The cell's unit is exposed through the
 * inherited m_objectData and copied from the scroll list item on Start and on each UPDATE_UNIT
 * broadcast. In a non-looping vertical list, drag starts on the first or last row compare the
 * cell's y with the panel's clip bounds and set m_ShouldMove, stopping the list from being dragged
 * past its ends.
 */
using UnityEngine;

public class SquadEditDragContent : DragContent {
	private Vector4			m_clipRange;
	private int				m_currentRow;
	private int				m_currentCol;
	private int				m_size;
	private int				m_displayRowCol;
	private int				m_totalCreatedRowCol;
	private ListType		m_listtype;
	private bool			m_loop;
	private Vector3			m_parentStartPos;

	/// <summary>
	/// OnUnitSelected in the control reads this to decide what to add or remove.
	/// </summary>
	public Unit UnitData {
		get {
			return (Unit)m_objectData;
		}
		set {
			m_objectData = value;
		}
	}

	public void OnEnable() {
		m_draggablePanel = NGUITools.FindInParents<DraggablePanel>(gameObject);
		SquadEditDynamicListHandler.UPDATE_UNIT += UpdateObjectData;
		if (m_draggablePanel) {
			m_draggablePanel.onDragStarted += OnDragStarted;
		}
	}

	public void OnDisable() {
		SquadEditDynamicListHandler.UPDATE_UNIT -= UpdateObjectData;
		m_draggablePanel.onDragStarted -= OnDragStarted;
	}

	/// <summary>
	/// Records the parent panel's clip range and the parent's start position once. OnDragStarted
	/// measures against these fixed values.
	/// </summary>
	private void Start() {
		UIPanel parentpanel = transform.parent.GetComponent<UIPanel> ();
		if (parentpanel) {
			m_clipRange = new Vector4 (
				parentpanel.clipRange.x,
				parentpanel.clipRange.y,
				parentpanel.clipRange.z,
				parentpanel.clipRange.w);
		}
		SquadEditScrollListItem itemHandler = GetComponent<SquadEditScrollListItem>();
		if(itemHandler != null) {
			m_objectData = itemHandler.UnitData;
		}
		m_parentStartPos = transform.parent.localPosition;
	}

	public void UpdateObjectData(params object[] data) {
		SquadEditScrollListItem itemHandler = GetComponent<SquadEditScrollListItem>();
		
		if(itemHandler != null) {
			m_objectData = itemHandler.UnitData;	
		}
	}

	/// <summary>
	/// Called from InitItem. m_totalCreatedRowCol marks the last row, and m_size is the cell height
	/// used in the edge limits.
	/// </summary>
	public void InitDragContent(
		int currentRow,
		int currentCol,
		int displayRowCol,
		int totalCreatedRowCol,
		int size,
		ListType type,
		bool loop) {

		m_currentRow = currentRow;
		m_currentCol = currentCol;
		m_displayRowCol = displayRowCol;
		m_totalCreatedRowCol = totalCreatedRowCol;
		m_listtype = type;
		m_loop = loop;
		m_size = size;
	}

	/// <summary>
	/// Called when a recycled cell moves to a new row or column.
	/// </summary>
	public void UpdateIndex(int currentRow, int currentCol) {
		m_currentCol = currentCol;
		m_currentRow = currentRow;
	}

	/// <summary>
	/// Only the first row on a downward drag and the last row on an upward drag are checked. For
	/// the top, with clip y 0, w 400, start y 0 and size 100, topMaxY = 0+0+200-50 = 150, and the
	/// panel stops moving while the cell's y is below 150.
	/// </summary>
	private void OnDragStarted() {
		if (!m_loop && m_listtype == ListType.Vertical) {
			if(UICamera.currentTouch.delta.y < -0.0f && m_currentRow == 0) {
				float topMaxY = m_clipRange.y+m_parentStartPos.y+(m_clipRange.w/2)-(m_size/2);
				
				float currentY = transform.parent.localPosition.y+transform.localPosition.y;

				if( currentY < topMaxY ) {
					m_draggablePanel.m_ShouldMove = false;
				}
				else {
					m_draggablePanel.m_ShouldMove = true;
				}
			}
			else if(UICamera.currentTouch.delta.y > 0.0f && m_currentRow == m_totalCreatedRowCol-1) {
				
				// Mirrors the top limit: half the clip height below centre, plus half a cell, and
				// movement stops above it.
				float bottomMaxY = m_clipRange.y+m_parentStartPos.y-(m_clipRange.w/2)+(m_size/2);
				
				float currentY = transform.parent.localPosition.y+transform.localPosition.y;

				if( currentY > bottomMaxY ) {
					m_draggablePanel.m_ShouldMove = false;
				}
				else {
					m_draggablePanel.m_ShouldMove = true;
				}
			}
		}
	}
}
