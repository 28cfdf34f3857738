// The game's list of built entries: copies of an item template, children of this object, laid out by
// index along the list direction (m_maxCol to a line, m_size apart). Clearing destroys them, so the
// entries' scripts start afresh (and read their data in Start) each time the list is built.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicList : MonoBehaviour
{
	[SerializeField] protected GameObject m_item;
	/// <summary>
	/// Entries side by side on one line: columns of a vertical list, rows of a horizontal one.
	/// </summary>
	[SerializeField] protected int m_maxCol = 1;
	/// <summary>
	/// Local position of entry 0.
	/// </summary>
	[SerializeField] protected Vector3 m_startPos;

	protected List<GameObject> m_createdItems = new List<GameObject>();
	/// <summary>
	/// Entries in the whole list.
	/// </summary>
	protected int m_realCount;
	/// <summary>
	/// Entries that have an object (m_createdItems.Count).
	/// </summary>
	protected int m_displayCount;
	/// <summary>
	/// Distance between neighbouring entries.
	/// </summary>
	protected int m_size;
	protected ListType m_listType = ListType.Vertical;
	protected bool m_loop;

	/// <summary>
	/// Extent of the whole list (built or not) in this object's space, for the draggable panel.
	/// </summary>
	public Bounds m_bound;

	/// <summary>
	/// Local position of entry index: vertical lists go down by line and right by column, horizontal
	/// ones right by line and down within it.
	/// </summary>
	public static Vector3 ItemPosition(Vector3 startPos, int index, int maxCol, int size, ListType type)
	{
		maxCol = Mathf.Max(1, maxCol);
		int line = index / maxCol;
		int cell = index % maxCol;
		if (type == ListType.Vertical)
		{
			return startPos + new Vector3(cell * size, -line * size, 0f);
		}
		return startPos + new Vector3(line * size, -cell * size, 0f);
	}

	/// <summary>
	/// Replaces the items with totalCreatedItem new copies of m_item for a list of totalRealItem
	/// entries, gap apart.
	/// </summary>
	protected void CreateList(int totalRealItem, int totalCreatedItem, int gap, int maxCol, ListType type, bool loop)
	{
		ClearList();
		m_realCount = totalRealItem;
		m_displayCount = totalCreatedItem;
		m_size = gap;
		m_maxCol = Mathf.Max(1, maxCol);
		m_listType = type;
		m_loop = loop;

		// A template kept under the list is never shown itself.
		if (m_item.transform.parent == transform)
		{
			m_item.SetActive(false);
		}
		for (int i = 0; i < totalCreatedItem; i++)
		{
			GameObject item = NewItem();
			item.transform.localPosition = ItemPosition(m_startPos, i, m_maxCol, m_size, m_listType);
			m_createdItems.Add(item);
			item.SetActive(true);
		}
		UpdateBounds(totalRealItem);
	}

	/// <summary>
	/// The copy is made inactive and parented before it wakes, so its scripts find the list.
	/// </summary>
	private GameObject NewItem()
	{
		bool active = m_item.activeSelf;
		m_item.SetActive(false);
		GameObject item = (GameObject)Instantiate(m_item);
		m_item.SetActive(active);
		item.name = m_item.name;
		item.transform.parent = transform;
		item.transform.localScale = m_item.transform.localScale;
		return item;
	}

	/// <summary>
	/// Hides and destroys every item (the objects go at the end of the frame).
	/// </summary>
	protected void ClearList()
	{
		foreach (GameObject item in m_createdItems)
		{
			if (item != null)
			{
				item.SetActive(false);
				Destroy(item);
			}
		}
		m_createdItems.Clear();
	}

	/// <summary>
	/// ClearList, finishing a frame later, when the old items are gone.
	/// </summary>
	protected IEnumerator ClearListTask()
	{
		ClearList();
		yield return null;
	}

	protected void UpdateBounds(int count)
	{
		int lines = Mathf.Max(1, (count + m_maxCol - 1) / m_maxCol);
		int cells = Mathf.Clamp(count, 1, m_maxCol);
		Vector3 first = ItemPosition(m_startPos, 0, m_maxCol, m_size, m_listType);
		Vector3 last = (m_listType == ListType.Vertical)
			? first + new Vector3((cells - 1) * m_size, -(lines - 1) * m_size, 0f)
			: first + new Vector3((lines - 1) * m_size, -(cells - 1) * m_size, 0f);
		float half = m_size * 0.5f;
		Bounds b = new Bounds(first, Vector3.zero);
		b.Encapsulate(new Vector3(first.x - half, first.y + half, first.z));
		b.Encapsulate(new Vector3(last.x + half, last.y - half, first.z));
		m_bound = b;
	}
}
