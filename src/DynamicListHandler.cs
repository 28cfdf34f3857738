// The game's virtualized list of T: m_objectList holds every entry, a few recycled DynamicListItem<T>
// objects show them. As the panel (a UIPanel on this object) scrolls, an item that leaves the clip
// area is moved to the entry coming into view and rebound with UpdateItem(index).
using System.Collections.Generic;
using UnityEngine;

public class DynamicListHandler<T> : DynamicList
{
	/// <summary>
	/// Lines that fit in the clip area; subclasses build one or two more.
	/// </summary>
	[SerializeField] protected int m_visibleRowCol = 1;
	[SerializeField] protected int m_gap = 100;

	protected List<T> m_objectList = new List<T>();
	/// <summary>
	/// Items to build, worked out by the subclass from m_visibleRowCol and the entry count.
	/// </summary>
	protected int m_objcount;

	private UIPanel m_panel;

	public List<T> ObjectList
	{
		get { return m_objectList; }
	}

	public virtual void OnEnable()
	{
		m_panel = GetComponent<UIPanel>();
	}

	public virtual void OnDisable()
	{
		m_panel = null;
	}

	/// <summary>
	/// Takes every entry of objTable and builds one more line of items than is visible, or one item
	/// per entry for a short list.
	/// </summary>
	protected virtual void LocalCreateList(Dictionary<string, T> objTable, bool loop, ListType type)
	{
		foreach (KeyValuePair<string, T> pair in objTable)
		{
			m_objectList.Add(pair.Value);
		}
		m_objcount = Mathf.Min((m_visibleRowCol + 1) * m_maxCol, m_objectList.Count);
		CreateList(m_objectList.Count, m_objcount, m_gap, m_maxCol, type, loop);
	}

	/// <summary>
	/// Binds the built items to the first entries.
	/// </summary>
	protected virtual void Init()
	{
		for (int i = 0; i < m_createdItems.Count && i < m_objectList.Count; i++)
		{
			InitItemData(i, i, m_objectList[i]);
		}
	}

	/// <summary>
	/// Gives item index the data of entry itemId and places it there. An entry past the built items
	/// is left to the scrolling, which binds it when it comes into view.
	/// </summary>
	public virtual void InitItemData(int index, int itemId, params object[] data)
	{
		if (index >= m_createdItems.Count)
		{
			return;
		}
		DynamicListItem<T> item = m_createdItems[index].GetComponent<DynamicListItem<T>>();
		item.SetData(data);
		item.InitItem(m_startPos, itemId, m_objectList.Count, m_displayCount, m_maxCol, m_size, m_listType, m_loop);
	}

	/// <summary>
	/// Keeps the bounds in step with the entries and, when there are more entries than items, gives
	/// each item the entry of the visible window that falls to it (entry i goes to item i modulo the
	/// item count).
	/// </summary>
	private void LateUpdate()
	{
		int total = m_objectList.Count;
		UpdateBounds(Mathf.Max(total, m_realCount));

		int count = m_createdItems.Count;
		if (m_panel == null) m_panel = GetComponent<UIPanel>();
		if (count == 0 || total <= count || m_panel == null || m_size <= 0) return;
		Vector4 clip = m_panel.clipRange;
		if (clip.z <= 0f || clip.w <= 0f) return;

		float half = m_size * 0.5f;
		int line = (m_listType == ListType.Vertical)
			? Mathf.FloorToInt((m_startPos.y + half - (clip.y + clip.w * 0.5f)) / m_size)
			: Mathf.FloorToInt((clip.x - clip.z * 0.5f - (m_startPos.x - half)) / m_size);
		int first = Mathf.Clamp(line * m_maxCol, 0, total - count);

		for (int k = 0; k < count; k++)
		{
			int index = first + ((k - first) % count + count) % count;
			DynamicListItem<T> item = m_createdItems[k].GetComponent<DynamicListItem<T>>();
			if (item != null && item.CurrentIndex != index)
			{
				item.MoveToIndex(index);
			}
		}
	}
}
