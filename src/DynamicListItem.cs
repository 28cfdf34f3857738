// One recycled item of a DynamicListHandler<T> (its parent object): SetData binds it to data, InitItem
// places it at an entry index, and when the list scrolls it is moved to another entry and rebound with
// UpdateItem(index). The control layer of the screen may answer GetDataFromControlLayer (its picks).
using System;
using UnityEngine;

public class DynamicListItem<T> : MonoBehaviour
{
	public static Func<object[]> GetDataFromControlLayer;

	protected int m_currentIndex;
	protected int m_currentRow;
	protected int m_currentCol;
	/// <summary>
	/// Lines of the whole list and lines of built items, as the handler passes them to InitItem.
	/// </summary>
	protected int m_totalCreatedRowCol;
	protected int m_totalRealRowCol;
	protected int m_maxCol = 1;
	protected int m_itemSize;
	protected Vector3 m_startPos;
	protected ListType m_listType = ListType.Vertical;
	protected bool m_loop;

	private DynamicListHandler<T> m_listHandler;

	public int CurrentIndex
	{
		get { return m_currentIndex; }
	}

	protected virtual void OnEnable()
	{
		m_listHandler = (transform.parent != null) ? transform.parent.GetComponent<DynamicListHandler<T>>() : null;
	}

	/// <summary>
	/// Shows the item; subclasses read their data from data.
	/// </summary>
	public virtual void SetData(params object[] data)
	{
		gameObject.SetActive(true);
	}

	public virtual void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int maxCol, int itemSize, ListType listType, bool loop)
	{
		m_startPos = startPos;
		m_maxCol = Mathf.Max(1, maxCol);
		m_itemSize = itemSize;
		m_listType = listType;
		m_loop = loop;
		m_totalCreatedRowCol = (totalCreatedItem + m_maxCol - 1) / m_maxCol;
		m_totalRealRowCol = (totalRealItem + m_maxCol - 1) / m_maxCol;
		SetIndex(index);
	}

	/// <summary>
	/// Binds the item to entry index of the handler's list, or to the default of T past its end.
	/// </summary>
	public virtual void UpdateItem(int index)
	{
		if (m_listHandler == null)
		{
			return;
		}
		SetData(index < m_listHandler.ObjectList.Count ? m_listHandler.ObjectList[index] : default(T));
	}

	/// <summary>
	/// Per-frame hook for the item's own checks (such as whether it sits at the selector).
	/// </summary>
	public virtual void LateUpdate()
	{
	}

	/// <summary>
	/// Places the item at entry index and rebinds it.
	/// </summary>
	public void MoveToIndex(int index)
	{
		SetIndex(index);
		UpdateItem(index);
	}

	private void SetIndex(int index)
	{
		m_currentIndex = index;
		m_currentRow = index / m_maxCol;
		m_currentCol = index % m_maxCol;
		transform.localPosition = DynamicList.ItemPosition(m_startPos, index, m_maxCol, m_itemSize, m_listType);
	}
}
