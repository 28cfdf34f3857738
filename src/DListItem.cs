/*
 * Base for recycled scroll-list items, where a fixed number of created items stand in for a longer
 * list of real rows. While the parent DraggablePanel is dragged, a coroutine compares the item's
 * position with the panel's clip area every frame. When the item drifts more than one item beyond
 * an edge, it jumps totalCreated × itemSize to the other end, shifts its index by totalCreated and
 * calls UpdateItem so a subclass can show the new row. InitItem must supply the layout first;
 * Start caches the panel, its clip range and the parent's position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;

public class DListItem : MonoBehaviour {

	// Item's List sype type
    protected ListType m_listType = ListType.Horizontal;

    // Item's index at list
    protected int m_currentIndex = 0;
    // Number of created item (number of objects at scene)
    protected int m_totalCreatedItem = 0;
    // Number of real items. (number of objects you want to scroll through)
    protected int m_totalRealItem = 0;
    // distance between items
    protected int m_itemSize = 0;

    // Is the list scrollable to infinity
	private bool m_loop = false;

	// Scrolling list position values
	[SerializeField] private Vector3 m_parentStartPos;

    /// <summary>
    /// Taken from the parent in Start; it stays null if the parent has no DraggablePanel.
    /// </summary>
    private DraggablePanel m_draggablePanel;
    private Task m_currentTask;
	private float offsetX = 0;
	private float offsetY = 0; 
	private float referenceValue;
	private Vector4 m_clipRange;
	private Vector3 m_offset;

	public virtual int GetIndex(){
		return m_currentIndex;
	}
	// set values
	public virtual void SetData(params object[] data){}

	public virtual void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int itemSize, ListType listType = ListType.Horizontal, bool loop = false)
    {
        m_parentStartPos = startPos;
        m_totalCreatedItem = totalCreatedItem;
        m_totalRealItem = totalRealItem;
        m_itemSize = itemSize;
        m_currentIndex = index;
        m_listType = listType;
        m_loop = loop;
    }
	/// <summary>
	/// Hook that receives the new real index after a jump; the base does nothing.
	/// </summary>
	public virtual void UpdateItem(int index){}

	public virtual void UpdateClippingRange(){}

	public virtual void UpdateTransformPos(){}


	public virtual void LateUpdate(){
		UpdateClippingRange();
	}

    void OnDisable()
    {
        // On first enable this runs before Start has found the panel, so Start makes the first
        // subscription and later enables re-subscribe.
        if (m_draggablePanel)
        {
            m_draggablePanel.onDragStarted -= OnDragStarted;
            m_draggablePanel.onDragFinished -= OnDragEnded;
        }

    }
    void OnEnable()
    {
        if (m_draggablePanel)
        {
            m_draggablePanel.onDragStarted += OnDragStarted;
            m_draggablePanel.onDragFinished += OnDragEnded;
        }
    }

    // Use this for initialization
	void Start () {
        m_draggablePanel = this.transform.parent.GetComponent<DraggablePanel>();

        if (m_draggablePanel)
        {
            m_draggablePanel.onDragStarted += OnDragStarted;
            m_draggablePanel.onDragFinished += OnDragEnded;
        }

		UIPanel panel = this.transform.parent.GetComponent<UIPanel>();
		if(panel)
		{
			// Clip range and parent offset are captured once, so later changes to the panel or
			// parent position are not reflected in the edge bounds.
			m_clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y,panel.clipRange.z,panel.clipRange.w);
		}
		m_offset = this.transform.parent.localPosition;
	}
	// Update is called once per frame
	void Update () {
		UpdateTransformPos();
	}

    /// <summary>
    /// Each drag start creates a new coroutine, and OnDragEnded kills it, so items only recycle
    /// while a drag is in progress.
    /// </summary>
    protected virtual void OnDragStarted(){
		if(m_listType == ListType.Horizontal){
	        m_currentTask = Task.Create(this, Horizontal(), true);
		}
		else
		{
	        m_currentTask = Task.Create(this, Vertical(), true);
		}
    }

    private void OnDragEnded()
    {
        if (m_currentTask != null)
        {
            if (m_currentTask.Running) {
                m_currentTask.Kill();
            }
        }
    }

    private IEnumerator Horizontal()
    {
        // Drag direction comes from the panel's world x, while the edge test uses local positions
        // of the parent and item.
        float previousXPosition = m_draggablePanel.transform.position.x;
        float currentXPosition = previousXPosition;

        while(true) {
            referenceValue = this.transform.parent.localPosition.x + transform.localPosition.x;
			offsetX = m_totalCreatedItem*m_itemSize;
			offsetY = 0;
            // initial offsets
			float originalOffset = m_parentStartPos.x;

            currentXPosition = m_draggablePanel.transform.position.x;
            float deltaX = currentXPosition - previousXPosition;

            if (deltaX < 0) {

				// Example: clip x 0, width 400, offset 0, itemSize 100 gives boundLeft -300, so an
				// item whose combined x is below -300 is recycled.
				float boundLeft = m_clipRange.x + m_offset.x  - m_clipRange.z/2 - m_itemSize;
                if (referenceValue < boundLeft)
                {
                    // always moving to the right.
                    // items will be shifted to from left to right end (and then loop)

					if((m_currentIndex < m_totalRealItem - m_totalCreatedItem)|| m_loop){
						this.transform.localPosition += new Vector3(offsetX, offsetY, 0);
						m_currentIndex += m_totalCreatedItem;
                        D.Log("mLoop: " + m_loop);
						if(m_loop){
                            // With looping the index wraps, for example 18 + 5 = 23 becomes 3 when
                            // there are 20 rows.
                            m_currentIndex = m_currentIndex % m_totalRealItem;
						}
						UpdateItem(m_currentIndex);
					}

                        
                }
            }
            else if (deltaX > 0)
            {
				float boundRight = m_clipRange.x + m_offset.x + m_clipRange.z/2 + m_itemSize;
				if (referenceValue > boundRight)
                {
                    // always moving to the left
                    // items will be shifted to from right - to left end (and then loop)
					if((m_currentIndex >= m_totalCreatedItem)|| m_loop){
						this.transform.localPosition -= new Vector3(offsetX, offsetY, 0);
						m_currentIndex -= m_totalCreatedItem;
						if(m_loop){
                            D.Log("mLoop: " + m_loop);
							if(m_currentIndex < 0){
								// A negative index wraps from the end, for example 2 - 5 = -3
								// becomes 17 when there are 20 rows.
								m_currentIndex = m_totalRealItem + m_currentIndex;
							}
						}
						UpdateItem(m_currentIndex);
					}
                }
            }
            previousXPosition = currentXPosition;
            yield return new WaitForEndOfFrame();
        }

    }

    private IEnumerator Vertical()
    {
        float previousYPosition = m_draggablePanel.transform.position.y;
        float currentYPosition = previousYPosition;

        while (true)
        {
            referenceValue = this.transform.parent.localPosition.y + transform.localPosition.y;

            offsetX = 0;
			offsetY = m_totalCreatedItem * m_itemSize;

			// Vertical bounds use the clip centre y and height w, plus one item of slack on each
			// side.
			float boundBottom = m_clipRange.y + m_offset.y - m_clipRange.w/2 - m_itemSize;
			float boundTop = m_clipRange.y + m_offset.y + m_clipRange.w/2 + m_itemSize;

            currentYPosition = m_draggablePanel.transform.position.y;
            float deltaY = currentYPosition - previousYPosition;

            // Y grows upward, so here a downward drag moves the item up and lowers its index, the
            // reverse of the horizontal mapping.
            if (deltaY < 0)
            {
                if (referenceValue < boundBottom)
                {
                    // always moving to up.
                    // items will be shifted to from down to upper end (and then loop)


					if((m_currentIndex >= m_totalCreatedItem)|| m_loop){
						this.transform.localPosition += new Vector3(offsetX, offsetY, 0);
						m_currentIndex -= m_totalCreatedItem;
						if(m_loop){
							if(m_currentIndex < 0){
								m_currentIndex = m_totalRealItem + m_currentIndex;
							}
						}
						UpdateItem(m_currentIndex);
					}
                }
            }
            else if (deltaY > 0)
            {
                if (referenceValue > boundTop)
                {
                    // always moving to down
                    // items will be shifted to from upper - to down end (and then loop)
					if((m_currentIndex < m_totalRealItem - m_totalCreatedItem) || m_loop){
						this.transform.localPosition -= new Vector3(offsetX, offsetY, 0);
						m_currentIndex += m_totalCreatedItem;
						if(m_loop){
							m_currentIndex = m_currentIndex % m_totalRealItem;
						}
						UpdateItem(m_currentIndex);
					}
                }
            }
            previousYPosition = currentYPosition;
            yield return new WaitForEndOfFrame();
        }
    }
}
