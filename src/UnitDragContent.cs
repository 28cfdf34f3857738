/*
 * Drag handle for one unit item in a scroll list. It holds the item's Unit, copied from a
 * UnitScrollListItem on the same object at Start and again on each UPDATE_UNIT event. It also
 * stops a non-looping vertical list from being dragged past its first or last row. InitDragContent
 * and UpdateIndex supply the row and size values that OnDragStarted checks against the clip area
 * and parent position cached at Start.
 */
using UnityEngine;

public class UnitDragContent : DragContent 
{
	//UI
	[SerializeField] public UITexture m_marker;
	
	//Private
	private Vector4 m_clipRange;
	
	private int m_currentRow;
	private int m_currentCol;
	
	private int m_size;
	private int m_displayRowCol;
	private int m_totalCreatedRowCol;
	private ListType m_listtype;
	private bool m_loop;
	private Vector3 m_parent;
	
	//Properties
	public Unit UnitData
	{
		get {
			return (Unit) m_objectData;
		}
		set {
			m_objectData = value;
		}
	}
	
	public void OnEnable()
	{	
		m_draggablePanel = this.transform.parent.GetComponent<DraggablePanel>();
		
		UnitDynamicListHandler.UPDATE_UNIT += UpdateObjectData;
		UnitSellDynamicListHandler.UPDATE_UNIT += UpdateObjectData;
		
		if(m_draggablePanel)
			m_draggablePanel.onDragStarted += OnDragStarted;
	}
	
	public void OnDisable()
	{
		UnitDynamicListHandler.UPDATE_UNIT -= UpdateObjectData;
		UnitSellDynamicListHandler.UPDATE_UNIT -= UpdateObjectData;
		
		if(m_draggablePanel)
			m_draggablePanel.onDragStarted -= OnDragStarted;
	}
	
	private void Start()
	{
		UIPanel uiPanel = this.transform.parent.GetComponent<UIPanel>();
		
		if(uiPanel)
			m_clipRange = new Vector4(uiPanel.clipRange.x, uiPanel.clipRange.y,uiPanel.clipRange.z, uiPanel.clipRange.w);

		UnitScrollListItem item = this.GetComponent<UnitScrollListItem>();
		if(item != null)
		{
			m_objectData = item.UnitData;
		}

		// Parent position at Start. OnDragStarted uses it as the fixed base of its bounds but
		// reads the parent's live position for the item.
		m_parent = this.transform.parent.localPosition;
	}
	
	public void InitDragContent(int currentRow, int currentCol, int displayRowCol, int totalCreatedRowCol, int size, ListType type, bool loop)
	{
		m_currentRow = currentRow;
		m_currentCol = currentCol;
		m_displayRowCol = displayRowCol;
		m_totalCreatedRowCol = totalCreatedRowCol;
		m_listtype = type;
		m_loop = loop;
		m_size = size;
	}
	
	
	public void UpdateIndex(int currentRow, int currentCol)
	{
		m_currentCol = currentCol;
		m_currentRow = currentRow;
	}
	
	// for updating during evolve/limitbreak/levelup
	public void UpdateObjectData(params object[] data)
	{
		UnitScrollListItem item = this.GetComponent<UnitScrollListItem>();
		if(item != null)
		{
			m_objectData = item.UnitData;
		}
	}
	
	private void OnDragStarted()
	{
		if(!m_loop)
		{
			//For vertical dragging
			if(m_listtype == ListType.Vertical)
			{
				// Dragging down on row 0: the limit is clip centre plus half the clip height minus
				// half the item size, with m_size/2 done in integers. For example, clip y 0,
				// height 400, parent y 0 and size 100 give 150. An item at y 120 stops the panel,
				// while one at y 160 lets it move.
				if(UICamera.currentTouch.delta.y < 0 && m_currentRow == 0)
				{				
					//HALT!
					float upperBound = m_clipRange.y + m_parent.y + m_clipRange.w/2 - m_size/2;
				
					float yPos = this.transform.parent.localPosition.y + this.transform.localPosition.y;
				
					if(yPos < upperBound)
					{
						m_draggablePanel.m_ShouldMove = false;
					}
					else
					{
						m_draggablePanel.m_ShouldMove = true;
					}
				}
				else if(UICamera.currentTouch.delta.y > 0 && m_currentRow == (m_totalCreatedRowCol - 1))
				{
					//HALT!
					float lowerBound = m_clipRange.y + m_parent.y - m_clipRange.w/2 + m_size/2;
				
					float yPos = this.transform.parent.localPosition.y + this.transform.localPosition.y;
				
					if(yPos > lowerBound)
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
}
