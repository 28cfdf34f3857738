// The game's scrolling list of DListItem rows: m_count copies of a row template laid out along the list,
// m_size apart, for a list of m_realCount entries; the rows recycle themselves while the DraggablePanel on
// this object is dragged. SetData gives the list the data that RefreshListContent hands to a row.
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseScrollList : MonoBehaviour
{
	[SerializeField] protected GameObject m_item;
	[SerializeField] protected int m_size = 100;
	[SerializeField] protected Vector3 m_startPos;

	protected List<GameObject> m_createdItems = new List<GameObject>();
	protected object[] m_data;
	protected int m_count;
	protected int m_realCount;
	protected ListType m_listType = ListType.Horizontal;
	protected bool m_loop;

	public void SetData(params object[] data)
	{
		m_data = data;
	}

	/// <summary>
	/// Builds count rows (reusing the rows already built) at entries 0 to count - 1 and fills each
	/// with RefreshListContent.
	/// </summary>
	public virtual void CreateList(int realCount, int count, ListType listType, bool loop)
	{
		m_realCount = realCount;
		m_count = count;
		m_listType = listType;
		m_loop = loop;

		while (m_createdItems.Count > count)
		{
			Destroy(m_createdItems[m_createdItems.Count - 1]);
			m_createdItems.RemoveAt(m_createdItems.Count - 1);
		}
		while (m_createdItems.Count < count)
		{
			GameObject row = (GameObject)Instantiate(m_item);
			row.transform.parent = transform;
			row.transform.localScale = m_item.transform.localScale;
			row.SetActive(true);
			m_createdItems.Add(row);
		}
		if (m_item.transform.parent == transform)
		{
			m_item.SetActive(false);
		}
		for (int i = 0; i < count; i++)
		{
			m_createdItems[i].transform.localPosition = DynamicList.ItemPosition(m_startPos, i, 1, m_size, m_listType);
			RefreshListContent(i);
		}
	}

	/// <summary>
	/// Hands the data of entry index to its row.
	/// </summary>
	public abstract void RefreshListContent(int index);
}
