// The team list of the squad setup page: one DListItem row per formation. SetData gets the list of
// formations; each row is given it with the team number as its index, and the list opens on the
// selected team.
using UnityEngine;

public class TeamMenuListHandler : BaseScrollList
{
	private Vector3 m_homePosition;
	private bool m_homeKnown;

	/// <summary>
	/// Builds the rows and scrolls the draggable panel (if any) so that team selected is first in view.
	/// </summary>
	public void CreateList(int realCount, int count, ListType listType, bool loop, int selected)
	{
		if (!m_homeKnown)
		{
			m_homePosition = transform.localPosition;
			m_homeKnown = true;
		}
		CreateList(realCount, count, listType, loop);

		DraggablePanel panel = GetComponent<DraggablePanel>();
		if (panel != null && count > 0)
		{
			Vector3 offset = DynamicList.ItemPosition(m_startPos, Mathf.Clamp(selected, 0, count - 1), 1, m_size, listType) - m_startPos;
			panel.MoveRelative(m_homePosition - offset - transform.localPosition);
		}
	}

	/// <summary>
	/// Rows stand for the entries at their index modulo the rows built, so team index is redrawn
	/// on the row that holds it.
	/// </summary>
	public override void RefreshListContent(int index)
	{
		if (m_createdItems.Count == 0)
		{
			return;
		}
		DListItem row = m_createdItems[index % m_createdItems.Count].GetComponent<DListItem>();
		row.SetData(m_data);
		row.InitItem(m_startPos, index, m_count, m_realCount, m_size, m_listType, m_loop);
		row.UpdateItem(index);
	}
}
