/*
 * A scroll list whose created items are DListItem components fed from the list's data.
 */
using UnityEngine;

using EvbeDor;

public class DList : BaseScrollList
{
    public override void RefreshListContent(int index)
    {
        // Every item gets the whole data set first, then InitItem gives it its index and layout,
        // so the item picks its own row.
        m_createdItems[index].GetComponent<DListItem>().SetData(m_data);
        m_createdItems[index].GetComponent<DListItem>().InitItem(m_startPos, index, m_count, m_realCount, m_size, m_listType, m_loop);
    }

	/// <summary>
	/// row indexes the created items, not the real data rows.
	/// </summary>
	public void SetitemData(int row,params object[] data){
        m_createdItems[row].GetComponent<DListItem>().SetData(data);
	}

}
