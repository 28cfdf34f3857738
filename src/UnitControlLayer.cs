/*
 * Tracks which units the player has picked, up to m_limit, numbering each pick by its place in the
 * static UnitSelectedList. Each OnUnitSelected event toggles a unit in or out. UpdateKeys then
 * renumbers the picks so keys run 1, 2, 3 in list order, the count label is updated and a
 * limit-reached or limit-off event fires. Scroll list items read the same dictionary through
 * SendDataToListItem and call back to show or hide their order number. OnDisable removes the
 * static subscriptions made in OnEnable and empties the picks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityExtensions;

public class UnitControlLayer : MonoBehaviour
{
	[SerializeField] private UILabel m_unitCount;

	[SerializeField] protected UnitSelectedList m_selectedList;
	[SerializeField] private DynamicListHandler<Unit> m_scrollList;
	[SerializeField] protected int m_limit;
	
	protected UnitDragContent m_cur;
	/// <summary>
	/// Maps a 1-based selection slot to the ID of the unit in it; the slot number is the order
	/// number the item label shows.
	/// </summary>
	protected Dictionary<uint, uint> m_curDict = new Dictionary<uint, uint>();

	public static GalnovoAction ON_LIMIT_REACHED;
	public static GalnovoAction ON_LIMIT_OFF;
	
	//-----------------------------------
	// Event functions
	//-----------------------------------
	protected virtual void OnEnable()
	{
		DragContent.OnUnitSelected += OnUnitSelected;
		DynamicListItem<Unit>.GetDataFromControlLayer += SendDataToListItem;
		UnitScrollListItem.RefreshToSelected += RefreshToSelected;
		UnitScrollListItem.RefreshToUnselected += RefreshToUnselected;
	}

	protected virtual void OnDisable()
	{
		DragContent.OnUnitSelected -= OnUnitSelected;
		DynamicListItem<Unit>.GetDataFromControlLayer -= SendDataToListItem;
		UnitScrollListItem.RefreshToSelected -= RefreshToSelected;
		UnitScrollListItem.RefreshToUnselected -= RefreshToUnselected;
		
		ClearList();
	}

	private void RefreshToUnselected(object[] param)
	{
		// Hides the order number and marker on the item passed as the first parameter, skipping
		// any UI piece that is not set.
		UnitDragContent unitDragContent = ((UnitScrollListItem)param[0]).GetComponent<UnitDragContent>();
		
		if(unitDragContent.m_label != null)
			unitDragContent.m_label.gameObject.SetActive(false);
		if(unitDragContent.m_marker != null)
			unitDragContent.m_marker.gameObject.SetActive(false);
	}
	
	private void RefreshToSelected(object[] param)
	{
		UnitDragContent unitDragContent = ((UnitScrollListItem)param[0]).GetComponent<UnitDragContent>();
		Unit data = (Unit)param[1];
		// uint.MaxValue marks "not found", because real slots run only from 1 to m_limit.
		uint key = uint.MaxValue ;
		
		for (uint count = 1 ; count < m_limit+1; ++count) {
			if (m_curDict.ContainsKey(count) && m_curDict[count] == data.ID) {
				key = count;
				break;
			}
		}
		
		// A unit that is not among the picks keeps its display unchanged.
		if (key == uint.MaxValue)
			return;
		
		RefreshUnitDisplaySelected(unitDragContent, key);
	}

	private object[] SendDataToListItem()
	{
		// Hands the list item a reference to the live dictionary, wrapped as the first parameter.
		object[] param = new object[1];
		param[0] = m_curDict;
		return param;
	}

	private void RefreshUnitDisplayUnselected(UnitDragContent unitDragContent)
	{
	}
	
	public void RefreshUnitDisplaySelected(UnitDragContent unitDragContent, uint key)
	{
		if (unitDragContent == null)
			return;
		
		D.Warn("Refreshing Key: " + key);
		
		if (unitDragContent.m_marker != null)
			unitDragContent.m_marker.gameObject.SetActive(true);

		unitDragContent.m_label.gameObject.SetActive(true);
		unitDragContent.m_label.text = key.ToString();
	}

	protected uint AddToDictionary(UnitDragContent unitDragContent)
	{
		// Renumbers existing picks first, then takes the lowest free slot from 1 to m_limit; with
		// every slot taken it adds nothing and returns uint.MaxValue.
		UpdateKeys();
		uint key = uint.MaxValue;
		
		for (uint count = 1; count <= m_limit; count++)
		{
			if (!m_curDict.ContainsKey(count))
			{
				m_curDict.Add(count, unitDragContent.UnitData.ID);
				key = count;
				break;
			}
		}
		
		return key;
	}
	
	private void RemoveFromDictionary(UnitDragContent unitDragContent)
	{
		// If no entry holds the ID, FirstOrDefault yields key 0, which is never a slot, so the
		// Remove does nothing.
		uint keyToRemove = m_curDict.FirstOrDefault(x => x.Value == unitDragContent.UnitData.ID).Key;
		
		m_curDict.Remove(keyToRemove);
	}
	
	protected void UpdateKeys()
	{
		List<Unit> selected = UnitSelectedList.selectedList;
		D.Warn("Selected Count: " + selected.Count);
		
		// Gives the unit at list position n the key n+1; for example picks {1:A, 3:C} with list
		// [A, C] keep A at 1 and move C from 3 to 2, giving {1:A, 2:C}.
		for (int count = 0; count < selected.Count; count++) {
			uint key = Convert.ToUInt32(count + 1);
			KeyValuePair<uint, uint> p = new KeyValuePair<uint, uint>();
			
			if (m_curDict.TryGetFirst(x => x.Value == selected[count].ID, out p))
			{
				uint keyToRemove = p.Key;
				m_curDict.Remove(keyToRemove);
				D.Warn("Key: " + keyToRemove);
				
				if (m_curDict.ContainsKey(key))
				{
					D.Warn("1. Key: " + keyToRemove);
					m_curDict[key] = selected[count].ID;
				}
				else
				{
					D.Warn("2. Key: " + keyToRemove);
					m_curDict.Add(key, selected[count].ID);
				}
			}
			else
			{
				m_curDict.Add(key, selected[count].ID);
			}
		}
	}
	
	protected void RefreshCountList()
	{
		if (m_unitCount != null)
			m_unitCount.text = string.Format("{0}/10", m_curDict.Count);
	}

	protected void ClearList()
	{
		m_curDict.Clear();

		if (m_unitCount != null)
			m_unitCount.text = string.Format("{0}/10", m_curDict.Count);
		
		if(ON_LIMIT_OFF != null)
			ON_LIMIT_OFF.InvokeEvent();
	}
	
	protected virtual void OnUnitSelected(object[] param)
	{
		m_cur = (UnitDragContent)param[0];

		// A unit_id of 0 is treated as no unit, so the event is ignored.
		if ((m_cur == null) || (m_cur.UnitData.unit_id == 0))
			return;

		//if already selected, remove from dictionaries
		if (m_curDict.ContainsValue(m_cur.UnitData.ID))
		{
			RemoveFromDictionary(m_cur);
			UnitSelectedList.RemoveUnitFromList(m_cur.UnitData);
			UpdateKeys();
			
			if(ON_LIMIT_OFF != null)
				ON_LIMIT_OFF.InvokeEvent();
		}
		else //add to dictionaries
		{
			// When every slot is full a new pick is refused with no event and no label change.
			if (m_curDict.Count >= m_limit)
				return;
			
			UnitSelectedList.AddUnitToList(m_cur.UnitData);
			UpdateKeys();
			
			//limit reached event
			if(ON_LIMIT_REACHED != null && m_curDict.Count == m_limit)
				ON_LIMIT_REACHED.InvokeEvent();
			else if(ON_LIMIT_OFF != null)
				ON_LIMIT_OFF.InvokeEvent();
		}
		
		RefreshCountList();
	}
}
