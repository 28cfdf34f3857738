/*
 * Runs the squad selection screen, where tapping cells in the unit list adds a unit to the squad
 * or removes it. Three collections are kept in step. m_curDict maps 1-based slot numbers to unit
 * IDs, m_udclist holds the selected list cells in slot order, and m_curList holds the units in the
 * order they were picked. Each change repaints the slot portraits, number labels and cost label.
 * Recycled list cells read m_curDict through GetDataFromControlLayer, then call RefreshToSelected
 * or RefreshToUnselected so their highlight is restored. Confirm checks total cost against team
 * capacity and writes the formation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityExtensions;

public class SquadEditControl : MonoBehaviour {
	#region Variable
	/// <summary>
	/// Raised by Confirm after the new formation has been written.
	/// </summary>
	public static GalnovoAction				OnClicked;

	[SerializeField]
	private UILabel							m_unitCount;
	[SerializeField]
	private UILabel							m_teamcap;
	/// <summary>
	/// Maximum number of selected units. OnUnitSelected refuses to add once m_curDict.Count reaches
	/// it, and RefreshToSelected only searches keys 1 to m_limit.
	/// </summary>
	[SerializeField]
	private int								m_limit;
	/// <summary>
	/// Each slot needs "Portrait" and "Frame" children with a UITexture. InitializeSlots touches
	/// the first FORMATION_SIZE entries, so the array must be at least that long.
	/// </summary>
	[SerializeField]
	private GameObject[]					m_squad;
	[SerializeField]
	private GameObject						m_screen1;
	private SquadEditDragContent			m_cur = null;

	private int								m_index;
	#endregion
	#region Property
	public int SquadIndex
	{
		get
		{
			return m_index;
		}
		set
		{
			m_index = value;
		}
	}
	#endregion
	/// <summary>
	/// m_curList, m_udclist and m_curDict must stay in step, with m_udclist[k-1] being the cell for
	/// key k in m_curDict.
	/// </summary>
	private List<Unit>						m_curList = new List<Unit>();
	private List<SquadEditDragContent>		m_udclist = new List<SquadEditDragContent>();
	private Dictionary<uint, uint>				m_curDict = new Dictionary<uint, uint>();

	/// <summary>
	/// Handlers are added here and removed in OnDisable so that a hidden screen does not react to
	/// list events. The cost label restarts at 0 over the level's cap.
	/// </summary>
	private void OnEnable() {
		DragContent.OnUnitSelected		+= this.OnUnitSelected;
		DragContent.OnUnitHold			+= this.OnUnitHold;
		DynamicListItem<Unit>.GetDataFromControlLayer += SendDataToListItem;
		SquadEditScrollListItem.RefreshToSelected += RefreshToSelected;
		SquadEditScrollListItem.RefreshToUnselected += RefreshToUnselected;
		GamePlayer player = GameUtility.GetGamePlayer();

		if(m_teamcap != null)
		{
			m_teamcap.text = Text.Get ("BM_SQUAD_SELECT_COST") + string.Format ("{0}/{1}", 0, player.getMetaPlayerLevel(player.level).team_capacity_cap);
		}
	}

	private void OnDisable() {
		DragContent.OnUnitSelected		-= this.OnUnitSelected;
		DragContent.OnUnitHold			-= this.OnUnitHold;
		DynamicListItem<Unit>.GetDataFromControlLayer -= SendDataToListItem;
		SquadEditScrollListItem.RefreshToSelected -= RefreshToSelected;
		SquadEditScrollListItem.RefreshToUnselected -= RefreshToUnselected;
		// Clearing on disable means that reopening the screen starts with nothing selected.
		ClearList ();
	}

	private void Awake() {
		// m_curList is still empty at this point, so every slot shows the add icon.
		RefreshUnitSquad ();
	}

	private void OnUnitHold(params object[] data) {
		GameUtility.LaunchUnitDetailDisplay((Unit)data[1]);
	}

	/// <summary>
	/// Called by a list cell whose unit is not in m_curDict. It removes the grey tint and hides the
	/// slot number.
	/// </summary>
	private void RefreshToUnselected(object[] param) {
		SquadEditDragContent udc = ((SquadEditScrollListItem)param[0]).GetComponent<SquadEditDragContent> ();

		SetUsed (udc, false);

		if(udc.m_label != null)
		{
			udc.m_label.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called when a recycled cell now shows a selected unit. It finds that unit's slot key, writes
	/// the number back, stores the cell at index key-1 of m_udclist because the cell object may
	/// have changed, and greys it.
	/// </summary>
	private void RefreshToSelected(object[] param) {
		SquadEditDragContent udc = ((SquadEditScrollListItem)param[0]).GetComponent<SquadEditDragContent> ();

		Unit data = (Unit)param[1];

		// NOTE(SHOW/HIDE UI)
		uint key = uint.MaxValue;
		for(uint i=(uint)1;i<m_limit+1;i++)
		{
			if(m_curDict.ContainsKey(i))
			{
				if(m_curDict[i] == data.ID)
				{
					key = i;
					break;
				}
			}
		}

		// The key is still uint.MaxValue when the ID is not among keys 1 to m_limit, and nothing
		// is changed.
		if(key == uint.MaxValue)
		{
			return;
		}

		RefreshUnitDisplaySelected (udc,key);
		RefreshUnitInDisplayList (udc, key);
		SetUsed (udc,true);

		if(udc.m_label != null)
		{
			udc.m_label.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// List cells read result[0] as a Dictionary&lt;uint,uint&gt;, so the order of this array
	/// matters.
	/// </summary>
	private object[] SendDataToListItem() {
		object[] obj = new object[1];
		obj[0] = m_curDict;
		return obj;
	}

	/// <summary>
	/// Grey marks a selected cell and white an unselected one.
	/// </summary>
	protected void SetUsed(SquadEditDragContent udc, bool use) {
		if( use ) {
			udc.Image.color = Color.grey;
		}
		else {
			udc.Image.color = Color.white;
		}
	}

	private void RefreshUnitDisplayUnselected(SquadEditDragContent unitDragContent)	{
	}

	public void RefreshUnitDisplaySelected(SquadEditDragContent unitDragContent, uint key)	{
		unitDragContent.m_label.text = key.ToString();
	}

	public void RefreshUnitInDisplayList(SquadEditDragContent unitDragContent,uint key)	{
		// Key 1 goes to index 0. This overwrites an existing entry, so m_udclist must already hold
		// at least key entries.
		m_udclist [(int)key - 1] = unitDragContent;
	}

	/// <summary>
	/// Takes the lowest free key from 1 to PLAYER_SQUAD_SIZE: with keys {1,2} taken it returns 3.
	/// It returns uint.MaxValue when all keys are taken.
	/// </summary>
	private uint AddToDictionary(SquadEditDragContent unitDragContent)
	{
		m_udclist.Add (m_cur);
		uint key = uint.MaxValue;

		for (uint iter=1; iter<=BH6Constants.PLAYER_SQUAD_SIZE; iter++) {
			if(!m_curDict.ContainsKey(iter))
			{
				m_curDict.Add (iter,unitDragContent.UnitData.ID);
				key = iter;
				break;
			}
		}
		return key;
	}

	/// <summary>
	/// Removes the unit's entry, then renumbers without gaps. Each remaining cell, in m_udclist
	/// order, is moved to key i+1. Example: 1:A, 2:B, 3:C with B removed gives the list [A,C]; A
	/// stays at 1, and C's entry 3 is removed and added again as 2. Going in ascending order keeps
	/// each target key free.
	/// </summary>
	private void RemoveFromDictionary(SquadEditDragContent unitDragContent)
	{
		uint key;
		// If no entry matches, FirstOrDefault gives a default pair whose Key is 0. Keys start at
		// 1, so Remove(0) does nothing.
		key = (from x in m_curDict
		       where x.Value == unitDragContent.UnitData.ID
		       select x).FirstOrDefault().Key;

		m_curDict.Remove (key);

		m_udclist.Remove (unitDragContent);
		for (int i=0; i<m_udclist.Count; i++) {
			key = (from x in m_curDict
			       where x.Value == m_udclist[i].UnitData.ID
			       select x).FirstOrDefault().Key;
			m_curDict.Remove(key);
			m_curDict.Add((uint)i+1,m_udclist[i].UnitData.ID);
		}
	}

	/// <summary>
	/// The eNoElement case reuses the blue frame. An element not listed leaves tex null.
	/// </summary>
	private void SetSmallFrame(UITexture frame, MUnit.enumUnitElement element) {
		Texture tex = null;
		frame.enabled = true;
		switch(element) {
		case MUnit.enumUnitElement.eBLUE:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_blue") as Texture;
			break;
		case MUnit.enumUnitElement.eGREEN:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_green") as Texture;
			break;
		case MUnit.enumUnitElement.ePURPLE:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_purple") as Texture;
			break;
		case MUnit.enumUnitElement.eRED:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_red") as Texture;
			break;
		case MUnit.enumUnitElement.eYELLOW:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_yellow") as Texture;
			break;
		case MUnit.enumUnitElement.eNoElement:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_blue") as Texture;
			break;
		}
		frame.SetTexture(tex);
	}

	/// <summary>
	/// Resets every slot, then paints the first m_curList.Count slots in pick order. m_curList must
	/// not be longer than m_squad.
	/// </summary>
	private void RefreshUnitSquad()	{
		InitializeSlots ();
		GamePlayer player = GameUtility.GetGamePlayer();
		
		for(int i=0; i<m_curList.Count; ++i) {
			UITexture portrait = m_squad[i].transform.Find("Portrait").GetComponent<UITexture>();
			UITexture frame = m_squad[i].transform.Find("Frame").GetComponent<UITexture>();
			
			SetSmallFrame(frame, m_curList[i].getMetaUnit().UnitElement);
			Texture tex = m_curList[i].GetIconThumbnailTexture();
			portrait.mainTexture = tex;
		}
	}

	private void InitializeSlots() {
		for (int i=0; i<BH6Constants.FORMATION_SIZE; i++) {
			UITexture portrait = m_squad[i].transform.Find("Portrait").GetComponent<UITexture>();
			UITexture frame = m_squad[i].transform.Find("Frame").GetComponent<UITexture>();
			Texture tex = Resources.Load ("Textures/UnitThumbNails/btn_add") as Texture;
			portrait.mainTexture = tex;
			frame.enabled = false;
		}
	}

	/// <summary>
	/// Numbers labels 1..n in slot order and sums the Cost of each unit. For example, costs 3 and 5
	/// display "8/cap".
	/// </summary>
	protected void RefreshCountList() {
		for(int i = 0; i < m_curDict.Count; i++) {
			m_udclist[i].m_label.text = (i + 1).ToString();
		}
		
		if(m_unitCount != null) {
			m_unitCount.text = string.Format("SELL({0})", m_curDict.Count);
		}

		int cost = 0;

		foreach(Unit unit in m_curList) {
			cost += unit.getMetaUnit ().Cost;
		}
		GamePlayer player = GameUtility.GetGamePlayer();
		if(m_teamcap != null)
		{
			m_teamcap.text = Text.Get ("BM_SQUAD_SELECT_COST") + string.Format ("{0}/{1}", cost, player.getMetaPlayerLevel(player.level).team_capacity_cap);
		}
	}

	/// <summary>
	/// Toggles the tapped cell's unit. Taps are ignored while the menu is slid out or when the cell
	/// holds no unit.
	/// </summary>
	protected virtual void OnUnitSelected(params object[] param) {
		if(GUIMenuSlideExtension.IsSlideOut (gameObject)) {
			return;
		}
		m_cur = (SquadEditDragContent)param[0];
		if(m_cur.UnitData == null) {
			return;
		}
		
		if (m_curDict.ContainsValue(m_cur.UnitData.ID)) {
			if(m_cur.UnitData != null) {
				RefreshUnitDisplayUnselected(m_cur);
			}

			RemoveFromDictionary(m_cur);
			
			m_curList.Remove(m_cur.UnitData);

			if(m_cur.m_label != null)
			{
				m_cur.m_label.gameObject.SetActive (false);
			}
			SetUsed(m_cur, false);
		}
		else {
			// When the squad is full, the tap is dropped without feedback.
			if(m_curDict.Count >= m_limit) {
				return;
			}
			uint key = AddToDictionary(m_cur);
			
			if(m_cur.UnitData != null) {
				RefreshUnitDisplaySelected(m_cur,key);
			}
			if(m_cur.m_label != null)
			{
				m_cur.m_label.gameObject.SetActive (true);
			}
			m_curList.Add(m_cur.UnitData);
			SetUsed(m_cur, true);
		}
		
		// Portraits are repainted before the numbers and the cost.
		RefreshUnitSquad();
		RefreshCountList();
	}
	#region Clear
	/// <summary>
	/// Restores the tint and hides the label of each cell still listed before emptying all three
	/// collections. The loop is bounded by m_curDict.Count.
	/// </summary>
	public void ClearList()
	{
		InitializeSlots();
		for(int i=0;i<m_curDict.Count;i++)
		{
			m_udclist[i].m_label.gameObject.SetActive (false);
			m_udclist[i].Image.color = Color.white;
		}
		m_curDict.Clear ();
		m_curList.Clear ();
		m_udclist.Clear ();
		if(m_unitCount != null) {
			m_unitCount.text = string.Format("SELL({0})", m_curDict.Count);
		}
	}
	#endregion
	#region IsValid
	/// <summary>
	/// A total equal to the cap passes. With a cap of 22, costs 10+12 pass and 10+13 fail. An empty
	/// list costs 0 and passes.
	/// </summary>
	private bool ValidityCheck(List<Unit> currunit) {
		int cost = 0;
		foreach(Unit unit in currunit) {
			cost += unit.getMetaUnit ().Cost;
		}
		GamePlayer player = GameUtility.GetGamePlayer();
		if(cost > player.getMetaPlayerLevel(player.level).team_capacity_cap) {
			return false;
		}
		return true;
	}
	#endregion
	/// <summary>
	/// Pads the ID list with zeros to FORMATION_SIZE, then fills it in pick order, so three units
	/// with a size of 5 give [a,b,c,0,0]. It commits the formation, raises OnClicked, shows
	/// m_screen1, hides this screen and opens the bottom HUD.
	/// </summary>
	private void Confirm()
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		List<int> unitID = new List<int>();

		// On failure an error popup is shown and the formation is left unchanged.
		if(!ValidityCheck(m_curList))
		{
			EvbeDor.Service.Get<PopupService>().ShowErrorPopup("Team Setup Error","Team Capacity is not enough",ErrorType.OtherErrors);
			return;
		}

		for(int i=0;i<BH6Constants.FORMATION_SIZE;i++)
		{
			unitID.Add(0);
		}

		for(int i=0;i<m_curList.Count;i++)
		{
			unitID[i] = (int)m_curList[i].ID;
		}
		player.ChangeFormation (player.curr_formation_id, unitID);
		OnClicked.InvokeEvent ();
		m_screen1.SetActive (true);
		this.gameObject.SetActive (false);
		GameUtility.OpenHUD(true,HUDService.HUDType.Bottom);
	}
}
