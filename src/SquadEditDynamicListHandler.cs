/*
 * Builds the player's full unit list for squad editing. Enabling rebuilds it sorted by NEW and
 * pushes each created cell its unit and the current sort choice. The sort path clears the list,
 * raises RESET_POS, rebuilds, moves to the next of seven orders, then raises UPDATE_UNIT so drag
 * contents copy their cells' new units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class SquadEditDynamicListHandler : DynamicListHandler<Unit> {
	#region Variables

	public static GalnovoAction			UPDATE_UNIT;
	public static GalnovoAction			RESET_POS;

	[SerializeField]
	private UILabel						m_sortlabel;
	[SerializeField]
	private UILabel						m_countlabel;

	private Vector4						m_clipRange;
	private Vector3						m_initialPos;
	/// <summary>
	/// Current sort order, passed to each cell so it shows the matching stat.
	/// </summary>
	private int							m_lastChoice;

	#endregion
	#region Inherits Method

	public override void OnEnable() {
		base.OnEnable();
		Refresh ();
	}

	public override void OnDisable() {
		base.OnDisable ();
	}

	private void Start() {
		UIPanel parentpanel = GetComponent<UIPanel> ();
		if (parentpanel) {
			m_clipRange = new Vector4 (
				parentpanel.clipRange.x,
				parentpanel.clipRange.y,
				parentpanel.clipRange.z,
				parentpanel.clipRange.w);
		}
		m_initialPos = transform.localPosition;
	}

	#endregion
	#region Initialize List

	/// <summary>
	/// Gives the created cell at i the unit at index i and the current sort choice.
	/// </summary>
	protected override void Init() {
		// INIT LIST ITEM
		for(int i=0; i < m_objcount; ++i) {
			InitItemData(i, i, m_objectList[i],m_lastChoice);
		}
	}

	/// <summary>
	/// Always returns to order 0. The count label shows owned units against inventory capacity.
	/// </summary>
	private void Refresh()
	{
		m_objectList.Clear ();
		ClearList ();
		LocalCreateList (GameUtility.GetGamePlayer ().GetAllUnits (),false,ListType.Vertical);	
		SortListOrder (0);
		Init ();
		if(m_countlabel != null)
		{
			var player = GameUtility.GetGamePlayer();
			
			m_countlabel.text = string.Format ("{0}/{1}", player.units.Count, player.GetTotalUnitInventoryCapacityCap());
		}
	}

	#endregion
	#region Sort
	/// <summary>
	/// An order outside the seven cases leaves the list unsorted and the label as "SORTED BY " with
	/// nothing after it.
	/// </summary>
	private void SortListOrder(int order)
	{
		string val = string.Empty;
		switch ((OrderType)order) {

		case OrderType.NEW:
			m_objectList.Sort(new SortUnitByNew ());
			val = "NEW";
			break;
		case OrderType.LEVEL:
			m_objectList.Sort(new SortUnitByLevel ());
			val = "LEVEL";
			break;
		case OrderType.HP:
			m_objectList.Sort(new SortUnitByHP ());
			val = "HP";
			break;
		case OrderType.RARITY:
			m_objectList.Sort(new SortUnitByRarity ());
			val = "RARITY";
			break;
		case OrderType.COST:
			m_objectList.Sort(new SortUnitByCost ());
			val = "COST";
			break;
		case OrderType.ATK:
			m_objectList.Sort(new SortUnitByAtk ());
			val = "ATK";
			break;
		case OrderType.RECOVERY:
			m_objectList.Sort(new SortyUnitByRecovery ());
			val = "RECOVERY";
			break;
		}

		m_lastChoice = order;

		if(m_sortlabel != null)
		{
			m_sortlabel.text = "SORTED BY " + val;
		}
	}

	private void Sort()
	{
		this.StartTask (_Sort ());
	}

	private IEnumerator _Sort()
	{
		// Waits until the old list is fully cleared before resetting the position and rebuilding.
		yield return this.StartTask (ClearListTask ()).UntilDone;
		if (RESET_POS != null) {
			RESET_POS.InvokeEvent();
		}
		m_objectList.Clear ();
		LocalCreateList (GameUtility.GetGamePlayer ().GetAllUnits (),false,ListType.Vertical);
		// 정렬 한번이더 눌렀을때 로직
		++m_lastChoice;
		// Each press moves one order forward, so repeated presses cycle 0 through 6.
		if(m_lastChoice == 7) {
			// 0 : NEW
			m_lastChoice = 0;
		}
		
		SortListOrder (m_lastChoice);
		Init ();
		if(UPDATE_UNIT != null) {
			UPDATE_UNIT.InvokeEvent();
		}
	}
	#endregion
}
